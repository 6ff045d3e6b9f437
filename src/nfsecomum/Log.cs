using System;
using System.IO;

namespace nfsecomum
{
    /// <summary>
    /// Log do integrador: integrador_nfse.log in the working directory, one dated line per call.
    /// </summary>
    public static class Log
    {
        private static readonly object trava = new object();

        public static void WriteLine(string texto)
        {
            lock (trava)
            {
                File.AppendAllText("integrador_nfse.log", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + texto + Environment.NewLine);
            }
        }
    }
}
