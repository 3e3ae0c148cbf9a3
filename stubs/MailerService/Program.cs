// Stand-in for the mail-sending Windows service that the web administration commands through
// TABS.Mailer.ServiceCommand: it listens on 127.0.0.1 (port MAILER_PORT, default 14331), answers
// every one-line command with "OK", prints the command and sends no mail.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("MAILER_PORT") ?? "14331"));
listener.Start();
Console.WriteLine("Mail service stand-in on {0}", listener.LocalEndpoint);
while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    using var reader = new StreamReader(client.GetStream());
    using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
    string command = reader.ReadLine();
    if (command == null) continue;
    Console.WriteLine(command);
    writer.WriteLine("OK");
}
