using System;
using System.Collections.Generic;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;

namespace qualanor.aldariaMaui.Services;
/// <summary>
/// Setting a property only changes memory; nothing persists until SaveProperties runs.
/// </summary>
public class GlobalData{

    IPreferencesService pe;
    public GlobalData(IPreferencesService preferencesService)
    {
        pe = preferencesService;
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
    /// Denial counters survive restarts only through SaveProperties and start at 0 on a fresh
    /// install.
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
        FreimeldungSpulen = null;
        FreimeldungAuftraggeberAnsprechpartner = null;
        FreimeldungAbholadresse = null;
        FreimeldungAbholzeiten = null;
        FreimeldungOptionaleAngaben = null;
    }

    /// <summary>
    /// Overwrites all in-memory state with the stored values, so any change not yet saved is lost.
    /// When a key is absent, lists and objects come back null, the deny counters 0 and Sprache
    /// "de".
    /// </summary>
    public void ReadProperties()
    {	
        CurrentUserClaims = pe.ReadProperty<List<UserClaim>>("CurrentUserClaims", null);
        NewUserClaims = pe.ReadProperty<List<UserClaim>>("NewUserClaims", null);
        CurrentUserDetails = pe.ReadProperty<UserDetails>("CurrentUserDetails", null);
        FreimeldungSpulen = pe.ReadProperty<List<FreimeldungSpule>>("FreimeldungSpulen", null);
        FreimeldungAbholadresse = pe.ReadProperty<FreimeldungAbholadresse>("FreimeldungAbholadresse", null);
        FreimeldungAbholzeiten = pe.ReadProperty<FreimeldungAbholzeiten>("FreimeldungAbholzeiten", null);
        FreimeldungAuftraggeberAnsprechpartner = pe.ReadProperty<FreimeldungAuftraggeberAnsprechpartner>("FreimeldungAuftraggeberAnsprechpartner", null);
        FreimeldungOptionaleAngaben = pe.ReadProperty<FreimeldungOptionaleAngaben>("FreimeldungOptionaleAngaben", null);
        ProjekteSpulen = pe.ReadProperty<List<string>>("ProjekteSpulen", null); 
        StandortDenyCount = pe.ReadProperty("StandortDenyCount", 0);
        CameraDenyCount = pe.ReadProperty("CameraDenyCount", 0);
        Sprache = pe.ReadProperty("Sprache", "de");
        LastSyncedVersion = pe.ReadProperty<Version>("LastSyncedVersion", null);
        PostleitzahlHash = pe.ReadProperty("PostleitzahlHash", null);
    }

    /// <summary>
    /// Every key here must match the one used in ReadProperties. Renaming a key on one side leaves
    /// the value stored under the old key unreachable. Null values are passed on to the preferences
    /// service as they are.
    /// </summary>
    public void SaveProperties()
    {
        pe.SaveProperty("CurrentUserClaims", CurrentUserClaims);	
        pe.SaveProperty("NewUserClaims", NewUserClaims);
        pe.SaveProperty("CurrentUserDetails", CurrentUserDetails);
        pe.SaveProperty("FreimeldungSpulen", FreimeldungSpulen);
        pe.SaveProperty("FreimeldungAbholadresse", FreimeldungAbholadresse);
        pe.SaveProperty("FreimeldungAbholzeiten", FreimeldungAbholzeiten);
        pe.SaveProperty("FreimeldungAuftraggeberAnsprechpartner", FreimeldungAuftraggeberAnsprechpartner);
		pe.SaveProperty("FreimeldungOptionaleAngaben", FreimeldungOptionaleAngaben);
        pe.SaveProperty("ProjekteSpulen", ProjekteSpulen);
        pe.SaveProperty("StandortDenyCount", StandortDenyCount);
        pe.SaveProperty("CameraDenyCount", CameraDenyCount);
        pe.SaveProperty("Sprache", Sprache);
        pe.SaveProperty("LastSyncedVersion", LastSyncedVersion);
        pe.SaveProperty("PostleitzahlHash", PostleitzahlHash);
    }
}
