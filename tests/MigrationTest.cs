using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CytaDor.Tests
{
    public class MigrationTest
    {
        static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));

        static string Run(string file, string args, string dir)
        {
            var info = new ProcessStartInfo(file, args) { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.Environment["PATH"] = Stubs + ":" + Environment.GetEnvironmentVariable("PATH");
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void MigratesEveryClientWithOneName()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] databases = { "alfa_" + suffix, "transporte_" + suffix };
            File.Copy(Path.Combine(Stubs, "package.json"), Path.Combine(dir, "package.json"));
            File.Copy(Path.Combine(Stubs, ".env"), Path.Combine(dir, ".env"));
            Directory.CreateDirectory(Path.Combine(dir, "src/utils"));
            File.WriteAllText(Path.Combine(dir, "src/utils/clients.js"), "export const clients = [" + string.Join(",", Array.ConvertAll(databases,
                db => $"{{ subdomain: \"{db}\", ip: \"localhost\", port: \"5432\", user: \"postgres\", password: \"postgres\" }}")) + "];");

            string output = Run("dotnet", Path.Combine(AppContext.BaseDirectory, "CytaDor.dll"), dir);

            Assert.Contains("Migrações Finalizadas", output);
            string env = File.ReadAllText(Path.Combine(dir, ".env"));
            Assert.StartsWith("PORT=3000\n", env);
            Assert.Contains("DIRECT_URL=\"postgresql://postgres:postgres@localhost:5432/postgres?", env);
            Assert.Contains($"DATABASE_URL=\"postgresql://postgres:postgres@localhost:5432/{databases[1]}?schema=public\"", env);
            string[] names = Array.ConvertAll(databases, db => Run("psql", $"-XtAc \"SELECT migration_name FROM _prisma_migrations\" postgresql://postgres:postgres@localhost:5432/{db}", dir).Trim());
            Assert.NotEqual("", names[0]);
            Assert.Equal(names[0], names[1]);
        }
    }
}
