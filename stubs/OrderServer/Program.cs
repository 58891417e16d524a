// Stand-in for the restaurant's ordering server, a whole back-office program that is not rebuilt
// here. It listens on 127.0.0.1:2924 and answers the terminal's JSON requests: the 17 tables of an
// import from its own SQLite database (built at its start from restauracja.sql beside it), a
// licence check that always refuses, and a plain acceptance of bills, splits, moves, pro-formas
// and settlements. It prints each request it gets.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace OrderServer
{
    public class Serwer
    {
        private const string Koniec = "\nEOT:\n";
        private static readonly string[] Tabele = { "SALE", "STOLY", "FORMY", "GRUPY", "TOWARY", "KOMENTARZE", "POZZEST", "RECEPTURY", "GRUPY_ZAMIANA", "ZAMIENNIKI", "EKRANY", "HAPPY_HOURS", "UZYTKOWNICY", "BLOKADA", "BLOKADA_FORMY", "SYSTEM", "TEMP" };

        private SQLiteConnection baza;
        private TcpListener listener;

        public Serwer(string fPlikSql)
        {
            baza = new SQLiteConnection("Data Source=:memory:");
            baza.Open();
            SQLiteCommand cmd = baza.CreateCommand();
            cmd.CommandText = File.ReadAllText(fPlikSql);
            cmd.ExecuteNonQuery();
        }

        public void Start(IPAddress fAdres, int fPort)
        {
            listener = new TcpListener(fAdres, fPort);
            listener.Start();
            Thread watek = new Thread(Nasluch);
            watek.IsBackground = true;
            watek.Start();
        }

        private void Nasluch()
        {
            while (true)
            {
                TcpClient klient = listener.AcceptTcpClient();
                Thread watek = new Thread(() => Obsluz(klient));
                watek.IsBackground = true;
                watek.Start();
            }
        }

        /// <summary>
        /// Serves requests until the terminal closes the connection, which may come before any
        /// request: the terminal opens such connections to test the link.
        /// </summary>
        private void Obsluz(TcpClient fKlient)
        {
            using (fKlient)
            {
                NetworkStream strumien = fKlient.GetStream();
                List<byte> bufor = new List<byte>();
                byte[] porcja = new byte[4096];
                try
                {
                    int ile;
                    while ((ile = strumien.Read(porcja, 0, porcja.Length)) > 0)
                    {
                        for (int i = 0; i < ile; i++)
                            bufor.Add(porcja[i]);
                        string tekst = Encoding.UTF8.GetString(bufor.ToArray());
                        int koniec;
                        while ((koniec = tekst.IndexOf(Koniec)) >= 0)
                        {
                            string zadanie = tekst.Substring(0, koniec);
                            tekst = tekst.Substring(koniec + Koniec.Length);
                            Console.WriteLine(zadanie);
                            byte[] odpowiedz = Encoding.UTF8.GetBytes(Odpowiedz(zadanie) + Koniec);
                            strumien.Write(odpowiedz, 0, odpowiedz.Length);
                        }
                        bufor = new List<byte>(Encoding.UTF8.GetBytes(tekst));
                    }
                }
                catch (IOException)
                {
                    // the terminal dropped the connection
                }
            }
        }

        public string Odpowiedz(string fZadanie)
        {
            string rodzaj = Regex.Match(fZadanie, "^JSON:\\{\"(\\w+)\"").Groups[1].Value;
            switch (rodzaj)
            {
                case "Import":
                    return Import(Regex.Match(fZadanie, "\"Tabela\":\"([^\"]*)\"").Groups[1].Value);
                case "Licencja":
                    return Status(12, 0, "");
                case "Rachunek":
                case "Podzial":
                case "Przenies":
                case "Probny":
                case "Rozlicz":
                    return Status(0, 0, "");
                default:
                    return Status(0, 1, "Nieznane żądanie");
            }
        }

        private static string Status(int fStatus, int fError, string fErrorMsg)
        {
            return "{\"STATUS\":" + fStatus + ",\"ERROR\":" + fError + ",\"ERROR_MSG\":" + Tekst(fErrorMsg) + "}";
        }

        private static string Tekst(string fTekst)
        {
            return "\"" + fTekst.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// The whole table as {"naglowek":[columns],"rekordy":[[values],...]}, numbers in the
        /// invariant form.
        /// </summary>
        private string Import(string fTabela)
        {
            if (Array.IndexOf(Tabele, fTabela) < 0)
                return Status(0, 1, "Nieznana tabela " + fTabela);

            StringBuilder sb = new StringBuilder();
            lock (baza)
            {
                SQLiteCommand cmd = baza.CreateCommand();
                cmd.CommandText = "select * from " + fTabela;
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    sb.Append("{\"naglowek\":[");
                    for (int i = 0; i < rdr.FieldCount; i++)
                        sb.Append(i > 0 ? "," : "").Append(Tekst(rdr.GetName(i)));
                    sb.Append("],\"rekordy\":[");
                    for (int r = 0; rdr.Read(); r++)
                    {
                        sb.Append(r > 0 ? ",[" : "[");
                        for (int i = 0; i < rdr.FieldCount; i++)
                        {
                            object wartosc = rdr.GetValue(i);
                            sb.Append(i > 0 ? "," : "");
                            if (wartosc is string)
                                sb.Append(Tekst((string)wartosc));
                            else
                                sb.Append(Convert.ToString(wartosc, CultureInfo.InvariantCulture));
                        }
                        sb.Append("]");
                    }
                    sb.Append("]}");
                }
            }
            return sb.ToString();
        }

        static void Main()
        {
            Serwer serwer = new Serwer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "restauracja.sql"));
            serwer.Start(IPAddress.Loopback, 2924);
            Console.WriteLine("Serwer zamówień nasłuchuje na 127.0.0.1:2924");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
