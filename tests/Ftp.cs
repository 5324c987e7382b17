/*
 * Runs the window against a real FTP server. A pyftpdlib process serves Pasta on a free loopback
 * port for user usuario with password senha. The run must leave both XML files there signed and
 * c.txt unchanged.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OBDAVIO.EllaLin.AssinadorDesktop;
using Xunit;

namespace AssinadorDesktop.Tests
{
    public partial class Assinatura
    {
        [Fact]
        public void AssinaOsXmlDoServidorFtp()
        {
            File.WriteAllText(Path.Combine(Pasta, "c.txt"), "texto");
            // Port 0 makes the system pick a free port; the listener is stopped so the server can
            // bind that port.
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            var porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            // -w grants the logged-in user write access, which the upload of the signed files
            // needs.
            using (var servidor = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {porta} -w -d {Pasta} -u usuario -P senha") { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Reading and discarding stderr keeps the server from blocking on a full pipe.
                servidor.ErrorDataReceived += (s, e) => { };
                servidor.BeginErrorReadLine();
                // Waits up to 100 tries of 100 ms, about ten seconds, for the server to accept
                // connections.
                for (var tentativa = 0; tentativa < 100 && !Aceita(porta); tentativa++) Thread.Sleep(100);
                try
                {
                    // CaminhoDeRede false selects FTP. The port goes in as a string, like the
                    // other settings.
                    new Execucao(new Andamento(false, false, false, Path.Combine(Certificados, "valido.pfx"), "teste", "", "ftp://127.0.0.1/", porta.ToString(), "usuario", "senha"));
                }
                finally
                {
                    servidor.Kill();
                }
            }

            Verifica(Path.Combine(Pasta, "a.xml"), Valido);
            Verifica(Path.Combine(Pasta, "b.xml"), Valido);
            Assert.Equal("texto", File.ReadAllText(Path.Combine(Pasta, "c.txt")));
        }

        static bool Aceita(int porta)
        {
            // The result is true once a connection succeeds; a refused connection gives false.
            try { new TcpClient("127.0.0.1", porta).Close(); return true; }
            catch (SocketException) { return false; }
        }
    }
}
