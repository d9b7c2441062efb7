using System.Windows.Forms;

namespace clientserveur
{
	/// <summary>
	/// A cell of the game board. Mine count and position default to 0 until they are set.
	/// </summary>
	public  class Case			 // defintion communes à serveur et client
	{
		public bool EstUneMine = false;
		public int NbMinesVoisines;
		public int ligne, colonne;
    }
}
