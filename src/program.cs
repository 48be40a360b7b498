/*
 * Reads a JavaScript module of client connection settings, rewrites it into JSON and deserializes
 * it into Client objects. For each client in turn, it puts a PostgreSQL URL built from that client
 * into the quoted DATABASE_URL value in .env, then runs a Prisma migration through cmd.exe. If
 * .env has no DATABASE_URL="..." entry, it returns before the first migration.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace CytaDor
{
    class Program
    {
        static void Main(string[] args)
        {
            List<Client> clientsFinal = new List<Client>();

            // Computed once, so every client's migration gets the same name; slashes, spaces and
            // colons are stripped from the date text.
            string nameMigration = DateTime.Now.ToString().Replace("/", "").Replace(" ", "").Replace(":", "");
            using (StreamReader sr = new StreamReader("./src/utils/clients.js"))
            {
                //Edit Code Js to deserialize
                string clientswithoutExport = sr.ReadToEnd().Replace("export const clients = ", "");
                // Bare key names are wrapped in quotes so the JS object literal parses as JSON.
                // Each is matched with its colon.
                var cliensWithSub = clientswithoutExport.Replace("subdomain:", "\"subdomain\":").Replace("ip:", "\"ip\":").Replace("port:", "\"port\":").Replace("user:", "\"user\":").Replace("password:", "\"password\":");
                string json = cliensWithSub.Replace(";", "");
                
                Console.WriteLine(json);

                sr.ReadToEnd();
                // Json.NET maps each quoted key onto the Client property with the same name.
                clientsFinal = JsonConvert.DeserializeObject<List<Client>>(json);
            }

            foreach (var cli in clientsFinal)
            {
                string final = "";
                using (StreamReader sr = new StreamReader("./.env"))
                {
                    string item = sr.ReadToEnd();
                    // Splitting on quotes puts the value right after its key:
                    // DATABASE_URL="x"\nA=1 gives ["DATABASE_URL=", "x", "\nA=1"], so index
                    // becomes 1.
                    string[] splited = item.Split('"');
                    int index = 0;
                    for (int i = 0; i < splited.Length; i++)
                    {
                        if (splited[i].Contains("DATABASE_URL="))
                        {
                            index = i + 1;

                            break;
                        }
                    }

                    // Replaces only the quoted value after the first DATABASE_URL=; if that isn't a
                    // DATABASE_URL="..." line, .env is left as it is and nothing is migrated.
                    if (index == 0 || !("\n" + splited[index - 1]).EndsWith("\nDATABASE_URL="))
                    {
                        Console.WriteLine("DATABASE_URL=\"...\" não encontrada em .env");
                        return;
                    }
                    splited[index] = $"postgresql://{cli.user}:{cli.password}@{cli.ip}:{cli.port}/{cli.subdomain}?schema=public";
                    // Joining on the quote character restores the quotes that Split removed.
                    final = string.Join("\"", splited);
                }
               
                using(StreamWriter sw = new StreamWriter("./.env"))
                {
                   sw.WriteLine(final);
                }

                string console = $@"/C yarn prisma migrate dev --name {nameMigration}";
                // Waiting for the process to exit keeps the migrations sequential, so .env is not
                // rewritten for the next client while Prisma is still reading it.
                Process.Start("CMD.exe", console).WaitForExit();
            }
            Console.WriteLine("Migrações Finalizadas");
            Console.WriteLine("Pressione uma tecla para continuar !");
            Console.ReadKey();
        }
        
    }

    public class Client
    {
        public string subdomain { get; set; }
        public string ip { get; set; }
        public string port { get; set; }
        public string user { get; set; }
        public string password { get; set; }
    }

}
