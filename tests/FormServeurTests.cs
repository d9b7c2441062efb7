/*
 * Exercises the server window end to end by reading its private fields through reflection,
 * clicking its buttons and talking to it over TCP and UDP sockets on 127.0.0.1. Each test gets a
 * new class instance, so it gets its own shown window, which is closed afterwards. ConnecterTcp
 * and RequeteUdp bring a client to the point a test needs. Boites captures and closes the message
 * boxes a click opens. Expected error texts come from provoking the same exception in the test, so
 * the checks do not depend on the wording of the messages.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using clientserveur;
using Xunit;

// Drives the real window as a user does: its buttons are clicked, and clients talk to it
// over real sockets on 127.0.0.1. The handlers block the window's thread, so a client that
// must act during a click works from another thread.
public class FormServeurTests : IDisposable
{
    // Set up as Program.Main does, before any form is created.
    static FormServeurTests()
    {
        // These two calls run once, in the static constructor, before the first instance builds a
        // form; SetCompatibleTextRenderingDefault throws once a window has been created.
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }

    readonly FormServeur form = new FormServeur();

    /// <summary>
    /// Showing the form creates its handle, so clicks and control texts act on a live window.
    /// </summary>
    public FormServeurTests() { form.Show(); }

    public void Dispose() { form.Close(); }

    /// <summary>
    /// Looks up a private instance field by name; a wrong name gives a null FieldInfo and so a
    /// NullReferenceException, and a wrong T gives an InvalidCastException.
    /// </summary>
    T Champ<T>(string nom)
    {
        return (T)typeof(FormServeur).GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    /// <summary>
    /// PerformClick runs the Click handlers on this thread and returns only when they finish.
    /// </summary>
    void Cliquer(string bouton) { Champ<Button>(bouton).PerformClick(); }

    string Texte(string controle) { return Champ<Control>(controle).Text; }

    static void Envoyer(TcpClient client, byte[] octets) { client.GetStream().Write(octets, 0, octets.Length); }

    static int PortLibre()
    {
        // Port 0 lets the system pick an unused port; the listener is stopped at once so the
        // window can bind that number.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // Clicks "lancement serveur , attente connexion" while a client connects from another thread.
    TcpClient ConnecterTcp(int port)
    {
        Champ<TextBox>("textBoxPort").Text = port.ToString();
        // The listener exists only once the click handler runs, so connecting is retried every 50
        // ms; the filter lets the 101st refusal escape, faulting the task so that Result throws
        // instead of hanging.
        var connexion = Task.Run(() =>
        {
            for (int essai = 0; ; essai++)
            {
                var c = new TcpClient();
                try { c.Connect(IPAddress.Loopback, port); return c; }
                catch (SocketException) when (essai < 100) { c.Close(); Thread.Sleep(50); }
            }
        });
        Cliquer("button1");
        // Result waits for the connecting task, which the blocking click has already let complete.
        var client = connexion.Result;
        // A read from a server that sends nothing then fails after 5 s instead of hanging the
        // test.
        client.ReceiveTimeout = 5000;
        return client;
    }

    // Starts the UDP server and has it receive one datagram from a client bound on 127.0.0.1.
    UdpClient RequeteUdp(int port, string texte)
    {
        Champ<TextBox>("textBoxPortUdp").Text = port.ToString();
        // The UDP socket must be bound before the send, or the datagram would have nowhere to go.
        Cliquer("buttonDemarrageServeurUdp");
        var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        client.Client.ReceiveTimeout = 5000;
        var octets = Encoding.ASCII.GetBytes(texte);
        // Sent before the wait click: that handler blocks receiving, and the datagram waits in the
        // socket's buffer until then.
        client.Send(octets, octets.Length, new IPEndPoint(IPAddress.Loopback, port));
        Cliquer("buttonAttenteRequeteUdp");
        return client;
    }

    // Runs the action and returns the text of each message box it opened, closing them.
    List<string> Boites(Action action)
    {
        var textes = new List<string>();
        // The window's thread is blocked inside the action, so ticks are handled only by the
        // message loop of a modal box that the action opens; disposing the timer stops them.
        using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                foreach (var boite in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    // Reads the box's text from its private field msgbox_text and closes it, which
                    // lets the click handler go on.
                    textes.Add((string)boite.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boite));
                    boite.Close();
                }
            };
            timer.Start();
            action();
        }
        return textes;
    }

    [Fact]
    public void Demarrage_affiche_une_IP_de_cette_machine_dans_les_deux_panneaux()
    {
        foreach (var label in new[] { "labelIPLocale", "labelIpLocaleUdp" })
        {
            var texte = Texte(label);
            Assert.StartsWith("IP locale=", texte);
            // Bind throws SocketException unless the shown address belongs to this machine; port 0
            // avoids any clash.
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                s.Bind(new IPEndPoint(IPAddress.Parse(texte.Substring("IP locale=".Length)), 0));
        }
    }

    [Fact]
    public void Tcp_connexion_affiche_le_client()
    {
        using (var client = ConnecterTcp(PortLibre()))
        {
            // The server sees the client's local end point as its remote end, so both strings must
            // match.
            Assert.Equal(client.Client.LocalEndPoint.ToString(), Texte("labelIpClient"));
            Cliquer("buttonClose");
        }
    }

    [Fact]
    public void Tcp_requete_affiche_les_mots_recus()
    {
        using (var client = ConnecterTcp(PortLibre()))
        {
            Envoyer(client, Encoding.ASCII.GetBytes("bonjour le serveur"));
            Cliquer("buttonAttenteRequete");
            Assert.Equal("requete=bonjour le serveur", Texte("labelRequete"));
            Cliquer("buttonClose");
        }
    }

    [Fact]
    public void Tcp_reponse_arrive_en_ascii()
    {
        using (var client = ConnecterTcp(PortLibre()))
        {
            Champ<TextBox>("textBoxReponse").Text = "réponse";
            Cliquer("buttonReponse");
            var recu = new byte[7];
            for (int lus = 0; lus < recu.Length; )
                lus += client.GetStream().Read(recu, lus, recu.Length - lus);
            // 'é' has no ASCII code, so the ASCII encoder puts '?' in its place and 7 characters
            // give 7 bytes.
            Assert.Equal("r?ponse", Encoding.ASCII.GetString(recu));
            Cliquer("buttonClose");
        }
    }

    [Fact]
    public void Tcp_arret_ferme_la_connexion_et_libere_le_port()
    {
        // Before a start, stop shows the error in a box, as the other buttons do.
        Assert.Equal(new[] { Assert.Throws<NullReferenceException>(() => ((object)null).ToString()).Message }, Boites(() => Cliquer("buttonClose")));
        int port = PortLibre();
        using (var client = ConnecterTcp(port))
        {
            Cliquer("buttonClose");
            // Read returns 0 only at end of stream, that is when the server has closed its side.
            Assert.Equal(0, client.GetStream().Read(new byte[10], 0, 10));
        }
        // A listener with SO_REUSEADDR binds past the closed connection, but not while one listens.
        var l = new TcpListener(IPAddress.Any, port);
        l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        l.Start();
        l.Stop();
    }

    [Fact]
    public void Tcp_reception_objet_affiche_la_case_et_garde_la_connexion()
    {
        using (var client = ConnecterTcp(PortLibre()))
        {
            var xml = new MemoryStream();
            // The Case is turned into XML in memory and its bytes are sent raw, as the window
            // expects to read them.
            new XmlSerializer(typeof(Case)).Serialize(xml, new Case { ligne = 4, colonne = 7, EstUneMine = true, NbMinesVoisines = 2 });
            Envoyer(client, xml.ToArray());
            Cliquer("buttonDeserialisation");
            Assert.Equal("ligne=4 colonne=7 EstUneMine=True NbMinesVoisines=2", Texte("labelRequete"));

            // A second plain request after the object shows the connection is still open.
            Envoyer(client, Encoding.ASCII.GetBytes("encore"));
            Cliquer("buttonAttenteRequete");
            Assert.Equal("requete=encore", Texte("labelRequete"));
            Cliquer("buttonClose");
        }
    }

    [Fact]
    public void Tcp_reception_objet_d_un_texte_qui_n_est_pas_une_case_affiche_l_erreur()
    {
        using (var client = ConnecterTcp(PortLibre()))
        {
            var texte = Encoding.ASCII.GetBytes("pas une case");
            Envoyer(client, texte);
            // The expected message is obtained by deserializing the same bytes locally.
            var attendu = Assert.Throws<InvalidOperationException>(() => new XmlSerializer(typeof(Case)).Deserialize(new MemoryStream(texte))).Message;
            Assert.Equal(new[] { attendu }, Boites(() => Cliquer("buttonDeserialisation")));
            Cliquer("buttonClose");
        }
    }

    [Fact]
    public void Udp_requete_affiche_l_emetteur_et_le_texte()
    {
        using (var client = RequeteUdp(PortLibre(), "qui est la"))
        {
            Assert.Equal("Message received from " + client.Client.LocalEndPoint, Texte("labelIpClientRequeteUdp"));
            Assert.Equal("req:qui est la", Texte("labelRequeteUdp"));
            Cliquer("buttonCloseUdp");
        }
    }

    [Fact]
    public void Udp_reponse_arrive_a_l_emetteur()
    {
        using (var client = RequeteUdp(PortLibre(), "qui est la"))
        {
            Cliquer("buttonReponseUdp");
            var emetteur = new IPEndPoint(IPAddress.Any, 0);
            // "c'est nous" is the reply the window sends to the last sender.
            Assert.Equal("c'est nous", Encoding.ASCII.GetString(client.Receive(ref emetteur)));
            Cliquer("buttonCloseUdp");
        }
    }

    [Fact]
    public void Udp_arret_libere_le_port()
    {
        // Before a start, stop shows the error in a box, as the other buttons do.
        Assert.Equal(new[] { Assert.Throws<NullReferenceException>(() => ((object)null).ToString()).Message }, Boites(() => Cliquer("buttonCloseUdp")));
        int port = PortLibre();
        // The client is disposed only after the stop click, so the window closes its socket first.
        using (RequeteUdp(port, "qui est la"))
            Cliquer("buttonCloseUdp");
        // Mono binds with SO_REUSEADDR by default; an exclusive bind fails while the port is held.
        using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true })
            s.Bind(new IPEndPoint(IPAddress.Any, port));
    }

    [Fact]
    public void Port_qui_n_est_pas_un_nombre_affiche_l_erreur_sans_demarrer()
    {
        Champ<TextBox>("textBoxPort").Text = "abc";
        Assert.Equal(new[] { Assert.Throws<FormatException>(() => Convert.ToInt32("abc")).Message },
            Boites(() => Cliquer("button1")));
        // The field stays null, showing no listener was created when the port text failed to
        // parse.
        Assert.Null(Champ<TcpListener>("serv"));

        Champ<TextBox>("textBoxPortUdp").Text = "";
        Assert.Equal(new[] { Assert.Throws<FormatException>(() => Convert.ToInt32("")).Message },
            Boites(() => Cliquer("buttonDemarrageServeurUdp")));
        Assert.Null(Champ<Socket>("newsock"));
    }

    [Fact]
    public void Discovery_affiche_la_reponse_de_l_appareil_ou_nothing_found()
    {
        // Points the setting at 127.0.0.1, as a user does in serveurTCP.exe.config.
        var reglages = (ApplicationSettingsBase)typeof(FormServeur).Assembly.GetType("serveurTCP.Properties.Settings")
            .GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        reglages["AdresseDiscovery"] = "127.0.0.1";
        using (var appareil = new UdpClient(new IPEndPoint(IPAddress.Loopback, 68)))
        {
            appareil.Client.ReceiveTimeout = 5000;
            var requete = Task.Run(() =>
            {
                var emetteur = new IPEndPoint(IPAddress.Any, 0);
                var recu = appareil.Receive(ref emetteur);
                // The reply is the 10 bytes of "appareil-1", sent back to whatever end point the
                // request came from.
                appareil.Send(Encoding.ASCII.GetBytes("appareil-1"), 10, emetteur);
                return recu;
            });
            Cliquer("button2");
            // The exact bytes of the discovery request are checked.
            Assert.Equal(Encoding.ASCII.GetBytes("DSCV\01"), requete.Result);
            Assert.Equal("appareil-1", Texte("labelIpClientRequeteUdp"));
        }
        // The device socket is disposed by now, so nothing answers and the window reports that
        // nothing was found.
        Cliquer("button2");
        Assert.Equal("Nothing found", Texte("labelIpClientRequeteUdp"));
    }
}
