/*
 * Runs a one-client TCP server and a UDP server side by side in a Windows form, each driven one
 * step at a time by buttons, and adds a UDP broadcast discovery probe. The TCP steps share serv,
 * client and str: the connect button must run first, then requests and replies are read and
 * written on str, and closing releases all three. The UDP steps share newsock and the sender
 * endpoint, so a reply goes to whoever sent the last datagram. Accept, Read and ReceiveFrom block
 * the UI thread until data arrives, and errors in each handler are shown in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;
using System.IO.Ports;
using System.Threading;

using System.Xml.Serialization;

namespace clientserveur
{
    // serveur qui ne gère qu'un seul client, classe trop simpliste surtout pour UDP
    // sinon il faut utiliser des tcplstener, des threads, des channels, des udp client comme dans exemple poly
    public class FormServeur : Form
    {

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelRequete;
        private System.Windows.Forms.Label labelReponse;
        private System.Windows.Forms.Label labelIPLocale;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelIpClient;
        private System.Windows.Forms.Button buttonReponse;
        private System.Windows.Forms.TextBox textBoxReponse;
        private System.Windows.Forms.Button buttonAttenteRequete;
       
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonClose;

        private byte[] reponse;
        private int port;
      
        
        TcpListener serv;
        TcpClient client;
        NetworkStream str;
        /// <summary>
        /// Used only by the object-reception handler; the text-request handler reads into its own
        /// local buffer of the same size.
        /// </summary>
        byte[] requete = new byte[1000];

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;

        private System.Windows.Forms.Button buttonCloseUdp;
        private System.Windows.Forms.Button buttonReponseUdp;
        private System.Windows.Forms.TextBox textBoxReponseUdp;
        private System.Windows.Forms.Button buttonAttenteRequeteUdp;
        private System.Windows.Forms.Label labelIpClientRequeteUdp;
        private System.Windows.Forms.Label labelIpLocaleUdp;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelRequeteUdp;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxPortUdp;
        private System.Windows.Forms.Button buttonDemarrageServeurUdp;

        byte[] requeteUdp;
        byte[] reponseUdp;
        int portUdp;

        Socket newsock;
        IPEndPoint clientEmetteur;
        /// <summary>
        /// Set by each UDP receive and read by the UDP reply, so a reply always targets the most
        /// recent sender.
        /// </summary>
        EndPoint clientEmetteurEndPoint;

        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button buttonDeserialisation;


		/// <summary>
		/// components stays null unless something assigns it, so only the base form disposal runs
		/// in that case.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}


		// Visual Designer
		private void InitializeComponent()	{
			this.button1 = new System.Windows.Forms.Button();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.labelRequete = new System.Windows.Forms.Label();
			this.labelReponse = new System.Windows.Forms.Label();
			this.labelIPLocale = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonReponse = new System.Windows.Forms.Button();
			this.textBoxReponse = new System.Windows.Forms.TextBox();
			this.buttonAttenteRequete = new System.Windows.Forms.Button();
			this.labelIpClient = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonCloseUdp = new System.Windows.Forms.Button();
			this.buttonReponseUdp = new System.Windows.Forms.Button();
			this.textBoxReponseUdp = new System.Windows.Forms.TextBox();
			this.buttonAttenteRequeteUdp = new System.Windows.Forms.Button();
			this.labelIpClientRequeteUdp = new System.Windows.Forms.Label();
			this.labelIpLocaleUdp = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.labelRequeteUdp = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.textBoxPortUdp = new System.Windows.Forms.TextBox();
			this.buttonDemarrageServeurUdp = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.buttonDeserialisation = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(180, 66);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(202, 26);
			this.button1.TabIndex = 0;
			this.button1.Text = "lancement serveur , attente connexion";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.buttonConnexion_Click);
			// 
			// textBoxPort
			// 
			this.textBoxPort.Location = new System.Drawing.Point(38, 76);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Size = new System.Drawing.Size(100, 20);
			this.textBoxPort.TabIndex = 1;
			this.textBoxPort.Text = "5001";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(7, 79);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(25, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "port";
			// 
			// labelRequete
			// 
			this.labelRequete.AutoSize = true;
			this.labelRequete.Location = new System.Drawing.Point(16, 183);
			this.labelRequete.Name = "labelRequete";
			this.labelRequete.Size = new System.Drawing.Size(49, 13);
			this.labelRequete.TabIndex = 3;
			this.labelRequete.Text = "requete=";
			// 
			// labelReponse
			// 
			this.labelReponse.AutoSize = true;
			this.labelReponse.Location = new System.Drawing.Point(16, 222);
			this.labelReponse.Name = "labelReponse";
			this.labelReponse.Size = new System.Drawing.Size(54, 13);
			this.labelReponse.TabIndex = 4;
			this.labelReponse.Text = "réponse =";
			// 
			// labelIPLocale
			// 
			this.labelIPLocale.AutoSize = true;
			this.labelIPLocale.Location = new System.Drawing.Point(7, 44);
			this.labelIPLocale.Name = "labelIPLocale";
			this.labelIPLocale.Size = new System.Drawing.Size(51, 13);
			this.labelIPLocale.TabIndex = 5;
			this.labelIPLocale.Text = "IP locale:";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.buttonDeserialisation);
			this.panel1.Controls.Add(this.buttonClose);
			this.panel1.Controls.Add(this.buttonReponse);
			this.panel1.Controls.Add(this.textBoxReponse);
			this.panel1.Controls.Add(this.buttonAttenteRequete);
			this.panel1.Controls.Add(this.labelIpClient);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.labelIPLocale);
			this.panel1.Controls.Add(this.labelReponse);
			this.panel1.Controls.Add(this.labelRequete);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.textBoxPort);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Location = new System.Drawing.Point(5, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(527, 368);
			this.panel1.TabIndex = 6;
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(188, 297);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(194, 25);
			this.buttonClose.TabIndex = 11;
			this.buttonClose.Text = "arrêt serveur";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonReponse
			// 
			this.buttonReponse.Location = new System.Drawing.Point(188, 253);
			this.buttonReponse.Name = "buttonReponse";
			this.buttonReponse.Size = new System.Drawing.Size(194, 25);
			this.buttonReponse.TabIndex = 10;
			this.buttonReponse.Text = "envoi réponse";
			this.buttonReponse.UseVisualStyleBackColor = true;
			this.buttonReponse.Click += new System.EventHandler(this.buttonReponse_Click);
			// 
			// textBoxReponse
			// 
			this.textBoxReponse.Location = new System.Drawing.Point(87, 215);
			this.textBoxReponse.Name = "textBoxReponse";
			this.textBoxReponse.Size = new System.Drawing.Size(303, 20);
			this.textBoxReponse.TabIndex = 9;
			this.textBoxReponse.Text = "ok serv tcp";
			// 
			// buttonAttenteRequete
			// 
			this.buttonAttenteRequete.Location = new System.Drawing.Point(188, 144);
			this.buttonAttenteRequete.Name = "buttonAttenteRequete";
			this.buttonAttenteRequete.Size = new System.Drawing.Size(202, 23);
			this.buttonAttenteRequete.TabIndex = 8;
			this.buttonAttenteRequete.Text = "attente requête";
			this.buttonAttenteRequete.UseVisualStyleBackColor = true;
			this.buttonAttenteRequete.Click += new System.EventHandler(this.buttonAttenteRequete_Click);
			// 
			// labelIpClient
			// 
			this.labelIpClient.AutoSize = true;
			this.labelIpClient.Location = new System.Drawing.Point(16, 111);
			this.labelIpClient.Name = "labelIpClient";
			this.labelIpClient.Size = new System.Drawing.Size(102, 13);
			this.labelIpClient.TabIndex = 7;
			this.labelIpClient.Text = " IP client connecté=";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(15, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(147, 20);
			this.label2.TabIndex = 6;
			this.label2.Text = "Serveur TCP simple";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.buttonCloseUdp);
			this.panel2.Controls.Add(this.buttonReponseUdp);
			this.panel2.Controls.Add(this.textBoxReponseUdp);
			this.panel2.Controls.Add(this.buttonAttenteRequeteUdp);
			this.panel2.Controls.Add(this.labelIpClientRequeteUdp);
			this.panel2.Controls.Add(this.labelIpLocaleUdp);
			this.panel2.Controls.Add(this.label6);
			this.panel2.Controls.Add(this.labelRequeteUdp);
			this.panel2.Controls.Add(this.label8);
			this.panel2.Controls.Add(this.textBoxPortUdp);
			this.panel2.Controls.Add(this.buttonDemarrageServeurUdp);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Location = new System.Drawing.Point(8, 376);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(523, 345);
			this.panel2.TabIndex = 7;
			// 
			// buttonCloseUdp
			// 
			this.buttonCloseUdp.Location = new System.Drawing.Point(197, 310);
			this.buttonCloseUdp.Name = "buttonCloseUdp";
			this.buttonCloseUdp.Size = new System.Drawing.Size(194, 25);
			this.buttonCloseUdp.TabIndex = 22;
			this.buttonCloseUdp.Text = "arrêt serveur";
			this.buttonCloseUdp.UseVisualStyleBackColor = true;
			this.buttonCloseUdp.Click += new System.EventHandler(this.buttonCloseUdp_Click);
			// 
			// buttonReponseUdp
			// 
			this.buttonReponseUdp.Location = new System.Drawing.Point(197, 266);
			this.buttonReponseUdp.Name = "buttonReponseUdp";
			this.buttonReponseUdp.Size = new System.Drawing.Size(194, 25);
			this.buttonReponseUdp.TabIndex = 21;
			this.buttonReponseUdp.Text = "envoi réponse";
			this.buttonReponseUdp.UseVisualStyleBackColor = true;
			this.buttonReponseUdp.Click += new System.EventHandler(this.buttonReponseUdp_Click);
			// 
			// textBoxReponseUdp
			// 
			this.textBoxReponseUdp.Location = new System.Drawing.Point(96, 228);
			this.textBoxReponseUdp.Name = "textBoxReponseUdp";
			this.textBoxReponseUdp.Size = new System.Drawing.Size(303, 20);
			this.textBoxReponseUdp.TabIndex = 20;
			this.textBoxReponseUdp.Text = "c\'est nous";
			// 
			// buttonAttenteRequeteUdp
			// 
			this.buttonAttenteRequeteUdp.Location = new System.Drawing.Point(197, 143);
			this.buttonAttenteRequeteUdp.Name = "buttonAttenteRequeteUdp";
			this.buttonAttenteRequeteUdp.Size = new System.Drawing.Size(202, 23);
			this.buttonAttenteRequeteUdp.TabIndex = 19;
			this.buttonAttenteRequeteUdp.Text = "attente requête d\'une IP quelconque";
			this.buttonAttenteRequeteUdp.UseVisualStyleBackColor = true;
			this.buttonAttenteRequeteUdp.Click += new System.EventHandler(this.buttonAttenteRequeteUdp_Click);
			// 
			// labelIpClientRequeteUdp
			// 
			this.labelIpClientRequeteUdp.AutoSize = true;
			this.labelIpClientRequeteUdp.Location = new System.Drawing.Point(17, 180);
			this.labelIpClientRequeteUdp.Name = "labelIpClientRequeteUdp";
			this.labelIpClientRequeteUdp.Size = new System.Drawing.Size(142, 13);
			this.labelIpClientRequeteUdp.TabIndex = 18;
			this.labelIpClientRequeteUdp.Text = " IP client qui envoit requete=";
			// 
			// labelIpLocaleUdp
			// 
			this.labelIpLocaleUdp.AutoSize = true;
			this.labelIpLocaleUdp.Location = new System.Drawing.Point(16, 57);
			this.labelIpLocaleUdp.Name = "labelIpLocaleUdp";
			this.labelIpLocaleUdp.Size = new System.Drawing.Size(51, 13);
			this.labelIpLocaleUdp.TabIndex = 17;
			this.labelIpLocaleUdp.Text = "IP locale:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(25, 235);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(54, 13);
			this.label6.TabIndex = 16;
			this.label6.Text = "réponse =";
			// 
			// labelRequeteUdp
			// 
			this.labelRequeteUdp.AutoSize = true;
			this.labelRequeteUdp.Location = new System.Drawing.Point(110, 193);
			this.labelRequeteUdp.Name = "labelRequeteUdp";
			this.labelRequeteUdp.Size = new System.Drawing.Size(49, 13);
			this.labelRequeteUdp.TabIndex = 15;
			this.labelRequeteUdp.Text = "requete=";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(16, 92);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(25, 13);
			this.label8.TabIndex = 14;
			this.label8.Text = "port";
			// 
			// textBoxPortUdp
			// 
			this.textBoxPortUdp.Location = new System.Drawing.Point(47, 89);
			this.textBoxPortUdp.Name = "textBoxPortUdp";
			this.textBoxPortUdp.Size = new System.Drawing.Size(100, 20);
			this.textBoxPortUdp.TabIndex = 13;
			this.textBoxPortUdp.Text = "5001";
			// 
			// buttonDemarrageServeurUdp
			// 
			this.buttonDemarrageServeurUdp.Location = new System.Drawing.Point(197, 89);
			this.buttonDemarrageServeurUdp.Name = "buttonDemarrageServeurUdp";
			this.buttonDemarrageServeurUdp.Size = new System.Drawing.Size(202, 26);
			this.buttonDemarrageServeurUdp.TabIndex = 12;
			this.buttonDemarrageServeurUdp.Text = "lancement serveur , attente connexion";
			this.buttonDemarrageServeurUdp.UseVisualStyleBackColor = true;
			this.buttonDemarrageServeurUdp.Click += new System.EventHandler(this.buttonDemarrageServeurUdp_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(27, 25);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(151, 20);
			this.label3.TabIndex = 0;
			this.label3.Text = "Serveur UDP simple";
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(319, 756);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 8;
			this.button2.Text = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// buttonDeserialisation
			// 
			this.buttonDeserialisation.Location = new System.Drawing.Point(396, 144);
			this.buttonDeserialisation.Name = "buttonDeserialisation";
			this.buttonDeserialisation.Size = new System.Drawing.Size(111, 23);
			this.buttonDeserialisation.TabIndex = 12;
			this.buttonDeserialisation.Text = "reception objet";
			this.buttonDeserialisation.UseVisualStyleBackColor = true;
			this.buttonDeserialisation.Click += new System.EventHandler(this.buttonDeserialisation_Click);
			// 
			// FormServeur
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(698, 830);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "FormServeur";
			this.Text = "serveur";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);

		}

		public FormServeur()
		{
			InitializeComponent();
			// A host can have several addresses; both panels show only the first one in the list.
			IPHostEntry IPHost = Dns.Resolve(Dns.GetHostName());
			labelIPLocale.Text = "IP locale=" + IPHost.AddressList.GetValue(0).ToString();
			labelIpLocaleUdp.Text = "IP locale=" + IPHost.AddressList.GetValue(0).ToString();
		}

        private void buttonConnexion_Click(object sender, System.EventArgs e)
        {  
			try
            {
                port = System.Convert.ToInt32(textBoxPort.Text);
                // This constructor listens on every local interface at the given port.
                serv = new TcpListener(port); // ON MET à l écoute le serveur sur son port
                serv.Start();  //attente de connexion d un client tcp
                // Blocks the form until one client connects; only that one client is ever accepted
                // per start.
                client = serv.AcceptTcpClient(); // à l arrivee d'un client tcp
                labelIpClient.Text = client.Client.RemoteEndPoint.ToString(); // afficher adresse du client
                // The reply, request, object-reception and close handlers all use this stream, so
                // they need this step first; otherwise str is null and the exception ends up in
                // the message box.
                str = client.GetStream(); // préparer la transaction bidirectionnel de messages
            }
			catch(Exception ex) { MessageBox.Show( ex.Message     );  }
        }

        private void buttonReponse_Click(object sender, System.EventArgs e)
        {

			try
			{
                // ASCII turns each non-ASCII character into '?', so "réponse" is sent as
                // "r?ponse".
                reponse = System.Text.Encoding.ASCII.GetBytes(textBoxReponse.Text);
                str.Write(reponse, 0, reponse.Length);
			}
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
		}


		private void buttonAttenteRequete_Click(object sender, System.EventArgs e)
        {
			try
			{
			byte[] requete = new byte[1000];
                  // TCP is a byte stream: one Read returns whatever has arrived, up to 1000 bytes,
                  // so a message may come split or merged with the next; 0 means the client closed
                  // and the label shows "requete=" with nothing after it.
                  int lus = str.Read(requete, 0, 1000);
                  labelRequete.Text ="requete="+ System.Text.Encoding.ASCII.GetString(requete, 0, lus);
			}
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
		}

		private void buttonDeserialisation_Click(object sender, System.EventArgs e)
		{
			try
			{
                  // One Read, as for a request: the client sends a Case serialized as XML.
                  int lus = str.Read(requete, 0, 1000);
                  XmlSerializer serialiseur = new XmlSerializer(typeof(Case));
                  // Only the lus bytes read are parsed, so XML longer than 1000 bytes or split
                  // across two reads fails to deserialize and the error is shown; a Case with
                  // ligne 2 and colonne 3 displays as "ligne=2 colonne=3 ...".
                  Case recue = (Case)serialiseur.Deserialize(new System.IO.MemoryStream(requete, 0, lus));
                  labelRequete.Text = "ligne=" + recue.ligne + " colonne=" + recue.colonne + " EstUneMine=" + recue.EstUneMine + " NbMinesVoisines=" + recue.NbMinesVoisines;
			}
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
		}
       

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            try
            {
            // Closes the stream, then the client, then stops the listener; the next connect builds
            // a new listener.
            str.Close();
           client.Close();
            serv.Stop();
            }
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }

        }


		private void buttonDemarrageServeurUdp_Click(object s, System.EventArgs e)
        {
          
			try
			{
                // Each received datagram is read into this 1024-byte buffer.
                requeteUdp = new byte[1024];
                portUdp= System.Convert.ToInt32(textBoxPortUdp.Text);

                IPEndPoint newip = new IPEndPoint(IPAddress.Any, portUdp);
                // A second start closes the socket of the first, which would otherwise keep the port.
                if (newsock != null) newsock.Close();
                newsock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // UDP and TCP ports are separate, so the default 5001 can be bound here while the
                // TCP panel also uses 5001.
                newsock.Bind(newip); // serveur ecoute en udp
            }
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
		}

		private void buttonAttenteRequeteUdp_Click(object sender, System.EventArgs e)
		{

			try
			{
                // ReceiveFrom needs an endpoint of the socket's IPv4 family and overwrites it with
                // the sender's address and port.
                clientEmetteurEndPoint = new IPEndPoint(IPAddress.Any, 0);
                // Blocks the form until a datagram arrives from any address.
                int recv = newsock.ReceiveFrom(requeteUdp, ref clientEmetteurEndPoint);//attente block recu premier messages
                
                labelIpClientRequeteUdp.Text = "Message received from "+clientEmetteurEndPoint.ToString();
                labelRequeteUdp.Text = "req:" + Encoding.ASCII.GetString(requeteUdp, 0, recv);
            }
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
		}

		private void buttonCloseUdp_Click(object sender, System.EventArgs e)
		{
            try
			{
             // A later start creates and binds a new socket.
             newsock.Close();
            }
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
           
		}

		private void buttonReponseUdp_Click(object sender, System.EventArgs e)
		{
            try
			{
                reponseUdp = System.Text.Encoding.ASCII.GetBytes(textBoxReponseUdp.Text);
                // Until a datagram has been received the target endpoint is null, so SendTo throws
                // and the message box shows it.
                newsock.SendTo(reponseUdp, reponseUdp.Length, SocketFlags.None, clientEmetteurEndPoint);
            }
			catch(Exception ex) { MessageBox.Show( ex.Message  );  }
		}

	
		private void button2_Click(object sender, System.EventArgs e)
		{
            //DISCOVERY
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            try
            {
                byte[] data= Encoding.ASCII.GetBytes("DSCV\01");
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                socket.SendTo(data, new IPEndPoint(IPAddress.Parse(serveurTCP.Properties.Settings.Default.AdresseDiscovery), 68)); //68 can be used as a client

                bool trouve = false;
                // Polls ten times with 100 ms pauses, about one second in all; each reply
                // overwrites the label, so the last one read is shown.
                for (int i = 0; i < 10; i++)
                {
                    int available = socket.Available;
                    if (available > 0)
                    {
                        byte[] buffer = new byte[available];
                        socket.Receive(buffer, 0, available, SocketFlags.None);

                        // Process response here
                        labelIpClientRequeteUdp.Text= Encoding.ASCII.GetString(buffer);
                        trouve = true;
                    }
                    Thread.Sleep(100);
                }

                if (!trouve)
                    labelIpClientRequeteUdp.Text ="Nothing found";
            }
            finally
            {
                // Runs even when SendTo throws; the exception itself is not caught here and leaves
                // the handler.
                socket.Close();
            }
        }

    }
}
