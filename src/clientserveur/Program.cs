using System;
using System.Windows.Forms;

namespace clientserveur
{
	static class Program
	{
		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Visual styles and text rendering are set before any form is created, as Windows
			// Forms requires.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Run keeps the message loop going until this form closes.
			Application.Run(new FormServeur ());
		}
	}
}
