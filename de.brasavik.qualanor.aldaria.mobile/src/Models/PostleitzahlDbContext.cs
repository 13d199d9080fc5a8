/*
 * Keeps a local SQLite database of Postleitzahl rows through Entity Framework Core and refreshes
 * that database file from the server. PullPostleitzahl closes the context's connection and fetches
 * a fingerprint. Only when the fingerprint differs from the one kept in GlobalData does it
 * download a zip and overwrite the database file with the zip's entry. It then reopens the
 * connection, even after a failure, because exceptions are only written to the console.
 */
using Microsoft.EntityFrameworkCore;
using System.Net.Http.Headers;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public class PostleitzahlDbContext : DbContext
    {
        private readonly IHttpClientFactory httpClientFactory;
        private readonly global::qualanor.aldariaMaui.Services.GlobalData globalData;

        /// <summary>
        /// No options are passed to the base constructor, so the database provider and path come
        /// from OnConfiguring alone.
        /// </summary>
        public PostleitzahlDbContext(IHttpClientFactory httpClientFactory, global::qualanor.aldariaMaui.Services.GlobalData globalData) : base()
        {
            this.httpClientFactory = httpClientFactory;
            this.globalData = globalData;
        }

        public DbSet<Postleitzahl> Postleitzahl { get => Set<Postleitzahl>(); }


        protected override void OnModelCreating(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string dbPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "postleitzahl.db");
            // Pooling is off so that closing the connection actually releases the file, which
            // PullPostleitzahl overwrites.
            optionsBuilder.UseSqlite($"Filename={dbPath};Pooling=false");
            base.OnConfiguring(optionsBuilder);
        }

        public async Task PullPostleitzahl()
        {
            // The connection stays closed while the file may be replaced, and the catch below lets
            // the reopen at the end always run.
            Database.CloseConnection();
            try
            {
                using (var client = this.httpClientFactory.CreateClient("WithAuth"))
                {
                    var result = await client.GetAsync("postleitzahl/csvindex");
                    string hash = await result.Content.ReadAsStringAsync();
                    // The response body is compared as plain text, so any difference at all
                    // triggers a full download.
                    if (hash != this.globalData.PostleitzahlHash)
                    {
                        using (var zip = new System.IO.Compression.ZipArchive(await (await client.GetAsync("postleitzahl/csv")).Content.ReadAsStreamAsync()))
                        {
                            // A zip without this exact entry name leaves the existing database
                            // untouched.
                            var entry = zip.GetEntry("postleitzahl.db");
                            if (entry != null)
                            {
                                using var entryStream = entry.Open();
                                // File.Create truncates an existing file, so the new copy replaces
                                // the old one whole.
                                using (FileStream fileStream = File.Create(Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "postleitzahl.db")))
                                {
                                    entryStream.CopyTo(fileStream);
                                }
                                // The fingerprint is saved only after the database was written, so
                                // a call that throws earlier or finds no entry keeps the old
                                // fingerprint and tries again next time.
                                this.globalData.PostleitzahlHash = hash;
                                this.globalData.SaveProperties();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            Database.OpenConnection();
        }
    }
}
