// Stand-in for the network device that answers serveurTCP's discovery (button2), which is
// not here: it listens on UDP 127.0.0.1 port 68 and answers each datagram beginning with
// "DSCV" to its sender with the device's name (the first argument, else the host name).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace appareil
{
	static class Program
	{
		static void Main(string[] args)
		{
			byte[] nom = Encoding.ASCII.GetBytes(args.Length > 0 ? args[0] : Dns.GetHostName());
			UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 68));
			Console.WriteLine("appareil: answers discovery on 127.0.0.1:68");
			while (true)
			{
				IPEndPoint emetteur = new IPEndPoint(IPAddress.Any, 0);
				byte[] requete = socket.Receive(ref emetteur);
				if (Encoding.ASCII.GetString(requete).StartsWith("DSCV"))
					socket.Send(nom, nom.Length, emetteur);
			}
		}
	}
}
