/*
 * Holds app-wide state in memory and mirrors it to stored preferences through the injected
 * IPreferencesService. That state covers user claims and details, a Freimeldung being built up
 * step by step, two deny counters, the language, the last synced version and PostleitzahlHash.
 * ReadProperties loads each of the fourteen properties under a key equal to its name, and
 * SaveProperties writes the same fourteen keys back. Call ReadProperties before relying on the
 * values and SaveProperties after changing them, or in-memory changes are not persisted.
 */
using System;
using System.Collections.Generic;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;

namespace qualanor.aldariaMaui.Services;
public class GlobalData{

    /// <summary>
    /// Set once by the constructor; both ReadProperties and SaveProperties go through this store.
    /// </summary>
    IPreferencesService preferencesService;
    public GlobalData(IPreferencesService preferencesService)
    {
        this.preferencesService = preferencesService;
    }


    public List<UserClaim> CurrentUserClaims { get; set; }
    public List<UserClaim> NewUserClaims { get; set; }

    public UserDetails CurrentUserDetails { get; set; }

    public List<FreimeldungSpule> FreimeldungSpulen { get; set; }

    public FreimeldungAbholadresse FreimeldungAbholadresse { get; set; }

    public FreimeldungAbholzeiten FreimeldungAbholzeiten { get; set; }

    public FreimeldungAuftraggeberAnsprechpartner FreimeldungAuftraggeberAnsprechpartner { get; set; }

    public FreimeldungOptionaleAngaben FreimeldungOptionaleAngaben { get; set; }

    public List<string> ProjekteSpulen { get; set; }

    /// <summary>
    /// Both are 0 until ReadProperties loads them, and 0 again if nothing was stored.
    /// </summary>
    public int StandortDenyCount { get; set; }
    public int CameraDenyCount { get; set; }

    public string Sprache { get; set; }

    public Version LastSyncedVersion { get; set; }

    public string PostleitzahlHash { get; set; }

    /// <summary>
    /// Forgets the Freimeldung being captured: its drums and the wizard's steps.
    /// </summary>
    public void FreimeldungVerwerfen()
    {
        // Only the in-memory values are cleared; stored copies stay until SaveProperties writes
        // these nulls, and ProjekteSpulen and the user data are kept.
        FreimeldungSpulen = null;
        FreimeldungAuftraggeberAnsprechpartner = null;
        FreimeldungAbholadresse = null;
        FreimeldungAbholzeiten = null;
        FreimeldungOptionaleAngaben = null;
    }

    public void ReadProperties()
    {	
        // Each key must match the one used in SaveProperties, or the saved value is never found
        // and the default comes back; with a null default, a missing entry, as on a first start,
        // leaves the property null.
        CurrentUserClaims = preferencesService.ReadProperty<List<UserClaim>>("CurrentUserClaims", null);
        NewUserClaims = preferencesService.ReadProperty<List<UserClaim>>("NewUserClaims", null);
        CurrentUserDetails = preferencesService.ReadProperty<UserDetails>("CurrentUserDetails", null);
        FreimeldungSpulen = preferencesService.ReadProperty<List<FreimeldungSpule>>("FreimeldungSpulen", null);
        FreimeldungAbholadresse = preferencesService.ReadProperty<FreimeldungAbholadresse>("FreimeldungAbholadresse", null);
        FreimeldungAbholzeiten = preferencesService.ReadProperty<FreimeldungAbholzeiten>("FreimeldungAbholzeiten", null);
        FreimeldungAuftraggeberAnsprechpartner = preferencesService.ReadProperty<FreimeldungAuftraggeberAnsprechpartner>("FreimeldungAuftraggeberAnsprechpartner", null);
        FreimeldungOptionaleAngaben = preferencesService.ReadProperty<FreimeldungOptionaleAngaben>("FreimeldungOptionaleAngaben", null);
        ProjekteSpulen = preferencesService.ReadProperty<List<string>>("ProjekteSpulen", null); 
        // The type argument is inferred from the default, so 0 reads these as int.
        StandortDenyCount = preferencesService.ReadProperty("StandortDenyCount", 0);
        CameraDenyCount = preferencesService.ReadProperty("CameraDenyCount", 0);
        // Falls back to "de" when no language has been stored.
        Sprache = preferencesService.ReadProperty("Sprache", "de");
        LastSyncedVersion = preferencesService.ReadProperty<Version>("LastSyncedVersion", null);
        PostleitzahlHash = preferencesService.ReadProperty("PostleitzahlHash", null);
    }

    public void SaveProperties()
    {
        // Values are written as they stand, nulls included; how a null is stored is up to the
        // preferences service.
        preferencesService.SaveProperty("CurrentUserClaims", CurrentUserClaims);	
        preferencesService.SaveProperty("NewUserClaims", NewUserClaims);
        preferencesService.SaveProperty("CurrentUserDetails", CurrentUserDetails);
        preferencesService.SaveProperty("FreimeldungSpulen", FreimeldungSpulen);
        preferencesService.SaveProperty("FreimeldungAbholadresse", FreimeldungAbholadresse);
        preferencesService.SaveProperty("FreimeldungAbholzeiten", FreimeldungAbholzeiten);
        preferencesService.SaveProperty("FreimeldungAuftraggeberAnsprechpartner", FreimeldungAuftraggeberAnsprechpartner);
		preferencesService.SaveProperty("FreimeldungOptionaleAngaben", FreimeldungOptionaleAngaben);
        preferencesService.SaveProperty("ProjekteSpulen", ProjekteSpulen);
        preferencesService.SaveProperty("StandortDenyCount", StandortDenyCount);
        preferencesService.SaveProperty("CameraDenyCount", CameraDenyCount);
        preferencesService.SaveProperty("Sprache", Sprache);
        preferencesService.SaveProperty("LastSyncedVersion", LastSyncedVersion);
        preferencesService.SaveProperty("PostleitzahlHash", PostleitzahlHash);
    }
}
