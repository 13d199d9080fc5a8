/*
 * Copies messages that the mobile app has stored in the service's own data context into records of
 * the renvizo database. Each Push method extends a TableControllerBase for one message type and
 * follows the same steps: it resolves the caller's user ID from the current HTTP identity, throws
 * ArgumentException when there is none, loads one message by Message_ID, then opens a renvizo
 * DataContext with that ID and writes the derived rows with one SaveChangesAsync.
 * PushLogoutMessage differs in that it only updates rows in the mobile data context. The message
 * row must be stored before the call.
 */
using de.brasavik.common.mobile.service;
using de.brasavik.qualanor.renvizo.data.Models;
using de.brasavik.qualanor.renvizo.data.Models.RALRANOR;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller.Extensions
{
    /// <summary>
    /// The methods share no state; each call builds and disposes its own renvizo context, so calls
    /// for different messages do not see each other's unsaved changes.
    /// </summary>
    public static class DataTransferExtension
    {
        /// <summary>
        /// Builds one RALRANOR_Freimeldung from the message's flattened fields and, when the
        /// message asks for it, also stores the pickup address as a reusable Abholadresse.
        /// </summary>
        public static async Task PushFreimeldungMessage(this TableControllerBase<FreimeldungMessage> tableControllerBase, Guid messageId)
        {
            DataContext dataContext = (DataContext)tableControllerBase.DataContext;
            // HttpContext.Current is null outside an ASP.NET request, so this must run where the
            // request context is available, or reading User throws.
            var user_sid = dataContext.GetUserId(HttpContext.Current.User.Identity);
            if (!user_sid.HasValue)
            {
                throw new ArgumentException("HttpContext specifies no valid SID");
            }
            // Single throws when no message, or more than one, has this Message_ID.
            FreimeldungMessage message = dataContext.FreimeldungMessage.Single(b => b.Message_ID == messageId);

            using (var webDb = new qualanor.renvizo.data.DataContext("ConnectionString", user_sid.Value.ToString()))
            {
                RALRANOR_Freimeldung freimeldung = webDb.RALRANOR_Freimeldung.Create();

                freimeldung.Freimeldedatum = message.Freimeldedatum;
                freimeldung.Kundennummer = message.Kundennummer;
                freimeldung.Herkunftssystem = "aldaRia";
                // Only the exact value "en" selects English; null, "EN" or any other code falls
                // back to Deutsch.
                freimeldung.Sprache = message.Sprache == "en" ? RALRANOR_Freimeldung.FreimeldungSprache.Englisch : RALRANOR_Freimeldung.FreimeldungSprache.Deutsch;
                freimeldung.Freimelder = new RALRANOR_FreimeldungFreimelder { Name = message.FreimelderName, Email = message.FreimelderEmail, Telefon = message.FreimelderTelefon };
                freimeldung.Abholdaten = new RALRANOR_FreimeldungAbholdaten
                {
                    AdresseName = message.AbholdatenAdresseName,
                    AdresseNameZusatz = message.AbholdatenAdresseNameZusatz,
                    Strasse = message.AbholdatenStrasse,
                    Hausnummer = message.AbholdatenHausnummer,
                    LKZ = message.AbholdatenLKZ,
                    PLZ = message.AbholdatenPLZ,
                    Ort = message.AbholdatenOrt,
                    Bemerkung = message.AbholdatenBemerkung,
                    AnsprechpartnerName = message.AbholdatenAnsprechpartnerName,
                    AnsprechpartnerTelefon = message.AbholdatenAnsprechpartnerTelefon,
                    AnsprechpartnerEmail = message.AbholdatenAnsprechpartnerEmail,
                    AbholzeitMontagBisDonnerstagVon = message.AbholdatenAbholzeitMontagBisDonnerstagVon,
                    AbholzeitMontagBisDonnerstagBis = message.AbholdatenAbholzeitMontagBisDonnerstagBis,
                    AbholzeitFreitagVon = message.AbholdatenAbholzeitFreitagVon,
                    AbholzeitFreitagBis = message.AbholdatenAbholzeitFreitagBis,
                    SpaetesterAbholtermin = message.AbholdatenSpaetesterAbholtermin,
                    Ladehilfen = new List<RALRANOR_FreimeldungLadehilfe>(),
                };
                // The message carries at most one loading aid as a plain string; null or empty
                // leaves the list empty rather than adding a blank entry.
                if (!string.IsNullOrEmpty(message.Ladehilfe))
                {
                    freimeldung.Abholdaten.Ladehilfen.Add(new RALRANOR_FreimeldungLadehilfe { Ladehilfe = message.Ladehilfe });
                }
                // Positionen holds the app's JSON list of {Spulennummer, QUALANORType, Menge}.
                freimeldung.Positionen = JsonConvert.DeserializeObject<List<RALRANOR_FreimeldungPosition>>(message.Positionen ?? "[]");
                // The same SID string passed to the renvizo context is recorded as the creator.
                freimeldung.UserCreated = user_sid.Value.ToString();
                // The saved address uses AdresseName also as its Bezeichnung, links every Kunde
                // row with the message's Kundennummer (possibly none), and reuses an existing
                // Ladehilfe with a matching Bezeichnung or creates a new one with that name.
                if (message.AbholadresseSpeichern)
                {
                    webDb.Abholadresse.Add(new Abholadresse
                    {
                        Erstelldatum = DateTime.Now,
                        Bezeichnung = message.AbholdatenAdresseName,
                        AdresseName = message.AbholdatenAdresseName,
                        AdresseNameZusatz = message.AbholdatenAdresseNameZusatz,
                        Adresse = new Adresse { Strasse = message.AbholdatenStrasse, Hausnummer = message.AbholdatenHausnummer, PLZ = message.AbholdatenPLZ, Ort = message.AbholdatenOrt, Land_ID = message.AbholdatenLKZ },
                        Bemerkung = message.AbholdatenBemerkung,
                        AbholzeitMontagBisDonnerstagVon = message.AbholdatenAbholzeitMontagBisDonnerstagVon,
                        AbholzeitMontagBisDonnerstagBis = message.AbholdatenAbholzeitMontagBisDonnerstagBis,
                        AbholzeitFreitagVon = message.AbholdatenAbholzeitFreitagVon,
                        AbholzeitFreitagBis = message.AbholdatenAbholzeitFreitagBis,
                        AnsprechpartnerName = message.AbholdatenAnsprechpartnerName,
                        AnsprechpartnerTelefon = message.AbholdatenAnsprechpartnerTelefon,
                        AnsprechpartnerEmail = message.AbholdatenAnsprechpartnerEmail,
                        Kunden = webDb.Kunde.Where(x => x.Kundennummer == message.Kundennummer).ToList(),
                        Ladehilfen = string.IsNullOrEmpty(message.Ladehilfe) ? new List<Ladehilfe>()
                            : new List<Ladehilfe> { webDb.Ladehilfe.FirstOrDefault(x => x.Bezeichnung == message.Ladehilfe) ?? new Ladehilfe { Bezeichnung = message.Ladehilfe } },
                    });
                }

                // The Freimeldung and any Abholadresse built above are written by the same
                // SaveChangesAsync.
                webDb.RALRANOR_Freimeldung.Add(freimeldung);
                await webDb.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Writes one MaterialverbrauchJournal row whose fields are copied one to one from the
        /// message.
        /// </summary>
        public static async Task PushMaterialverbrauchMessage(this TableControllerBase<MaterialverbrauchMessage> tableControllerBase, Guid messageId)
        {
            DataContext dataContext = (DataContext)tableControllerBase.DataContext;
            var user_sid = dataContext.GetUserId(HttpContext.Current.User.Identity);
            if (!user_sid.HasValue)
            {
                throw new ArgumentException("HttpContext specifies no valid SID");
            }
            MaterialverbrauchMessage message = dataContext.MaterialverbrauchMessage.Single(b => b.Message_ID == messageId);

            using (var webDb = new qualanor.renvizo.data.DataContext("ConnectionString", user_sid.Value.ToString()))
            {
                MaterialverbrauchJournal materialverbrauchJournal = webDb.MaterialverbrauchJournal.Create();

                // The key is set here rather than left to the database, so each push makes a new
                // journal row even for a resent message.
                materialverbrauchJournal.ID = Guid.NewGuid();
                materialverbrauchJournal.Spulennummer = message.Spulennummer;
                materialverbrauchJournal.Bewegungsnummer = message.Bewegungsnummer;
                materialverbrauchJournal.Datum = message.Datum;
                materialverbrauchJournal.Verbrauch = message.Verbrauch;
                materialverbrauchJournal.Projekt_ID = message.Projekt_ID;
                materialverbrauchJournal.UserCreated = user_sid.Value.ToString();

                webDb.MaterialverbrauchJournal.Add(materialverbrauchJournal);
                await webDb.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Removes the project link of one spool delivery, identified by project, spool number and
        /// movement number together.
        /// </summary>
        public static async Task PushProjektSpuleDeleteMessage(this TableControllerBase<ProjektSpuleDeleteMessage> tableControllerBase, Guid messageId)
        {
            DataContext dataContext = (DataContext)tableControllerBase.DataContext;
            var user_sid = dataContext.GetUserId(HttpContext.Current.User.Identity);
            if (!user_sid.HasValue)
            {
                throw new ArgumentException("HttpContext specifies no valid SID");
            }
            ProjektSpuleDeleteMessage message = dataContext.ProjektSpuleDeleteMessage.Single(b => b.Message_ID == messageId);
            using (var webDb = new qualanor.renvizo.data.DataContext("ConnectionString", user_sid.Value.ToString()))
            {
                // SingleOrDefault throws if several links match; when none matches nothing is
                // removed or saved, so a repeated delete message ends without writing.
                var spuleDb = webDb.ProjektSpule.SingleOrDefault(x => x.Projekt_ID == message.Projekt_ID && x.Spulennummer == message.Spulennummer && x.Bewegungsnummer == message.Bewegungsnummer);
                if (spuleDb != null)
                {
                    webDb.ProjektSpule.Remove(spuleDb);
                    await webDb.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Links spools to a project, taking the spool numbers from a JSON string array such as
        /// ["A1","B2"].
        /// </summary>
        public static async Task PushProjektSpuleAddMessage(this TableControllerBase<ProjektSpuleAddMessage> tableControllerBase, Guid messageId)
        {
            DataContext dataContext = (DataContext)tableControllerBase.DataContext;
            var user_sid = dataContext.GetUserId(HttpContext.Current.User.Identity);
            if (!user_sid.HasValue)
            {
                throw new ArgumentException("HttpContext specifies no valid SID");
            }
            ProjektSpuleAddMessage message = dataContext.ProjektSpuleAddMessage.Single(b => b.Message_ID == messageId);
            
            using (var webDb = new qualanor.renvizo.data.DataContext("ConnectionString", user_sid.Value.ToString()))
            {
                var spulen = JsonConvert.DeserializeObject<List<string>>(message.Spulennummern);

                // Customer numbers for which the user holds the SpulenstammdatenUndMietstatus
                // right and, for the same customer, Projektadministration or Projektverwaltung as
                // well. Example: that first right for customers 100 and 200 but Projektverwaltung
                // only for 200 gives [200].
                var kundennummern = webDb.UserCredits.Where(x => x.User_SID == user_sid && x.Anwendungsrecht_ID == RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus && webDb.UserCredits.Any(y => y.User_SID == user_sid && y.Kundennummer == x.Kundennummer && (y.Anwendungsrecht_ID == RenviZoAnwendungsrechte.Projektadministration || y.Anwendungsrecht_ID == RenviZoAnwendungsrechte.Projektverwaltung))).Select(x => x.Kundennummer).Distinct().ToList();
                // Null when no project has this ID.
                var projekt = webDb.Projekt.Where(x => x.ID == message.Projekt_ID).SingleOrDefault();

                foreach (var spulennummer in spulen)
                {
                    // Only the spool's open delivery counts: not yet discharged (Entlastungsdatum)
                    // and not yet released (Freimeldungsdatum). SingleOrDefault throws if two such
                    // deliveries exist.
                    var spulenlieferung = webDb.Spulenlieferung.Where(x => x.Spulennummer == spulennummer && x.Entlastungsdatum == null && x.Freimeldungsdatum == null).SingleOrDefault();
                    // A spool is linked only if its delivery belongs to the project's customer and
                    // the user holds the rights computed above for that customer; other spools are
                    // skipped without notice.
                    if (spulenlieferung?.KundennummerKunde == projekt?.Kundennummer)
                    {
                        if (kundennummern.Contains(spulenlieferung?.KundennummerKunde))
                        {
                            // A delivery is linked to at most one project: the lookup ignores
                            // Projekt_ID, so an existing link to any project is found here.
                            var spuleDb = webDb.ProjektSpule.SingleOrDefault(x => x.Spulennummer == spulenlieferung.Spulennummer && x.Bewegungsnummer == spulenlieferung.Bewegungsnummer);
                            if (spuleDb != null)
                            {
                                // Already linked to this project, so nothing changes and a resent
                                // message adds no duplicate.
                                if (spuleDb.Projekt_ID == message.Projekt_ID)
                                {
                                    continue;
                                }
                                // A link to another project is removed and replaced below, moving
                                // the spool to this project.
                                webDb.ProjektSpule.Remove(spuleDb);
                            }
                            var projektSpule = webDb.ProjektSpule.Create();
                            projektSpule.Projekt_ID = message.Projekt_ID;
                            projektSpule.Spulennummer = spulenlieferung.Spulennummer;
                            projektSpule.Bewegungsnummer = spulenlieferung.Bewegungsnummer;
                            webDb.ProjektSpule.Add(projektSpule);
                        }
                    }                       
                }
                // One save after the loop writes every removal and addition; if every spool was
                // skipped there is nothing to write.
                await webDb.SaveChangesAsync();
            }
        }


        /// <summary>
        /// Records a new location for the spool's current delivery, slots it into the date-ordered
        /// location history and updates the distances on both sides of it.
        /// </summary>
        public static async Task PushSpuleStandortMessage(this TableControllerBase<SpuleStandortMessage> tableControllerBase, Guid messageId)
        {
            DataContext dataContext = (DataContext)tableControllerBase.DataContext;
            var user_sid = dataContext.GetUserId(HttpContext.Current.User.Identity);
            if (!user_sid.HasValue)
            {
                throw new ArgumentException("HttpContext specifies no valid SID");
            }
            SpuleStandortMessage message = dataContext.SpuleStandortMessage.Single(b => b.Message_ID == messageId);

            using (var webDb = new qualanor.renvizo.data.DataContext("ConnectionString", user_sid.Value.ToString()))
            {
                // Unlike the add method, a released delivery still counts here; only a discharged
                // one is excluded. With no match nothing is written.
                var spulenlieferung = webDb.Spulenlieferung.Where(x => x.Spulennummer == message.Spulennummer && x.Entlastungsdatum == null).SingleOrDefault();
                if (spulenlieferung != null)
                {
                    // Newest first, so the scan below can stop at the first entry not newer than
                    // the message.
                    var standorte = webDb.SpulenlieferungStandort.Where(x => x.Spulennummer == spulenlieferung.Spulennummer && x.Bewegungsnummer == spulenlieferung.Bewegungsnummer).OrderByDescending(x => x.Datum).ToList();
                    int i = 0;
                    // After the loop i counts the entries newer than the message; standorte[i-1]
                    // is the oldest of them (the successor) and standorte[i] the predecessor.
                    // Example: dates 10, 8, 5 and message date 7 give i = 2, successor 8,
                    // predecessor 5. An entry with the same date is not newer and so becomes the
                    // predecessor.
                    while (i < standorte.Count && message.Datum.CompareTo(standorte.ElementAt(i).Datum) < 0) { i++; }
                    // The successor's distance was measured to its old predecessor; since the new
                    // location now sits between them, it is recomputed against the message's
                    // coordinates.
                    if (i > 0)
                    {
                        // Stored coordinates are used only when both latitude and longitude are
                        // present.
                        if (standorte.ElementAt(i - 1).Adresse.Laengengrad.HasValue && standorte.ElementAt(i - 1).Adresse.Breitengrad.HasValue)
                        {
                            standorte.ElementAt(i - 1).AbstandZumLetztenStandortInMeter = Helper.KoordinatenHelper.GetDistanzInGanzenMetern(message.Breitengrad, message.Laengengrad, standorte.ElementAt(i - 1).Adresse.Breitengrad.Value, standorte.ElementAt(i - 1).Adresse.Laengengrad.Value);
                        }
                        else
                        {
                            // Without stored coordinates the address is geocoded from the text
                            // "Strasse Hausnummer, PLZ Ort, Land_ID"; the result is used only for
                            // the distance and not written back to the address.
                            var folgeKoordinaten = Helper.KoordinatenHelper.GetFirstKoordinaten(standorte.ElementAt(i - 1).Adresse.Strasse + " " + standorte.ElementAt(i - 1).Adresse.Hausnummer + ", "
                                                                     + standorte.ElementAt(i - 1).Adresse.PLZ + " " + standorte.ElementAt(i - 1).Adresse.Ort + ", "
                                                                     + standorte.ElementAt(i - 1).Adresse.Land_ID);
                            // When geocoding finds nothing, the distance is cleared to null rather
                            // than keeping the old value.
                            standorte.ElementAt(i - 1).AbstandZumLetztenStandortInMeter = folgeKoordinaten == null ? (int?)null : Helper.KoordinatenHelper.GetDistanzInGanzenMetern(message.Breitengrad, message.Laengengrad, (decimal)folgeKoordinaten.Latitude, (decimal)folgeKoordinaten.Longitude);
                        }
                    }

                    // The new location gets its own address row holding the message's coordinates.
                    Adresse adresse = webDb.Adresse.Create();
                    adresse.ID = Guid.NewGuid();
                    adresse.Strasse = message.Strasse;
                    adresse.Hausnummer = message.Hausnummer;
                    adresse.PLZ = message.PLZ;
                    adresse.Ort = message.Ort;
                    adresse.Land_ID = message.Land;
                    adresse.Laengengrad = message.Laengengrad;
                    adresse.Breitengrad = message.Breitengrad;
                    adresse.UserCreated = user_sid.Value.ToString();
                    webDb.Adresse.Add(adresse);

                    var spulenlieferungStandort = webDb.SpulenlieferungStandort.Create();
                    spulenlieferungStandort.Adresse = adresse;
                    spulenlieferungStandort.Bewegungsnummer = spulenlieferung.Bewegungsnummer;
                    spulenlieferungStandort.Spulennummer = spulenlieferung.Spulennummer;
                    spulenlieferungStandort.Datum = message.Datum;
                    spulenlieferungStandort.ErfassendesSystem = SpulenlieferungStandortErfassendesSystem.aldaRia;
                    GoogleApi.Entities.Common.Location koordinaten = null;
                    // The new entry measures its distance from the predecessor; when it is older
                    // than every stored entry (i equals the count) there is no predecessor and the
                    // distance is left unset.
                    if (i < standorte.Count)
                    {
                        if (standorte.ElementAt(i).Adresse.Laengengrad.HasValue && standorte.ElementAt(i).Adresse.Breitengrad.HasValue)
                        {
                            spulenlieferungStandort.AbstandZumLetztenStandortInMeter = Helper.KoordinatenHelper.GetDistanzInGanzenMetern(standorte.ElementAt(i).Adresse.Breitengrad.Value, standorte.ElementAt(i).Adresse.Laengengrad.Value, message.Breitengrad, message.Laengengrad);
                        }
                        else
                        {
                            // Same fallback as for the successor: the predecessor's address is
                            // geocoded, and a null result leaves the distance null.
                            koordinaten = Helper.KoordinatenHelper.GetFirstKoordinaten(standorte.ElementAt(i).Adresse.Strasse + " " + standorte.ElementAt(i).Adresse.Hausnummer + ", "
                                                                     + standorte.ElementAt(i).Adresse.PLZ + " " + standorte.ElementAt(i).Adresse.Ort + ", "
                                                                     + standorte.ElementAt(i).Adresse.Land_ID);
                            spulenlieferungStandort.AbstandZumLetztenStandortInMeter = koordinaten == null ? (int?)null : Helper.KoordinatenHelper.GetDistanzInGanzenMetern((decimal)koordinaten.Latitude, (decimal)koordinaten.Longitude, message.Breitengrad, message.Laengengrad);
                        }
                    }
                    webDb.SpulenlieferungStandort.Add(spulenlieferungStandort);
                    // One save writes the new address, the new location entry and the successor's
                    // changed distance.
                    await webDb.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Stamps the logout date on the matching public keys in the mobile data context; no
        /// renvizo context is opened.
        /// </summary>
        public static async Task PushLogoutMessage(this TableControllerBase<LogoutMessage> tableControllerBase, Guid messageId)
        {
            DataContext dataContext = (DataContext)tableControllerBase.DataContext;
            var user_sid = dataContext.GetUserId(HttpContext.Current.User.Identity);
            if (!user_sid.HasValue)
            {
                throw new ArgumentException("HttpContext specifies no valid SID");
            }
            // The caller's SID must exist, but the keys below are chosen by the User_SID carried
            // in the message.
            LogoutMessage message = dataContext.LogoutMessage.Single(b => b.Message_ID == messageId);

            // Every login adds a row, so the same key can have several.
            foreach (var publicKey in dataContext.UserPublicKey.Where(x => x.User_SID == message.User_SID && x.Key == message.PublicKey).ToList())
            {
                // Every matching row gets the message's date; when none match, the save below has
                // nothing to write.
                publicKey.LogoutDatum = message.Datum;
            }
            await dataContext.SaveChangesAsync();
        }
    }
}
