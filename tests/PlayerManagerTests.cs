// PlayerManager calls: the start count and stage states in PlayerPrefs, CurrentLanguage, GotoUpdatePage, and the
// licence helpers prc, StoreValidLicenseDate and CheckStringData as they are written (no key is made for them).
using System.Text;
using UnityEngine;
using Xunit;

public class PlayerManagerTests : GameTest {
    [Fact]
    public void TheGameCountsItsStartsKeepsStageStatesAndOpensTheStore() {
        PlayerPrefs.SetInt("globalStartCount", 4);   // a player's fifth start
        Boot();
        Run(8f);
        PlayerManager pm = PlayerManager.GetInstance;
        // Boot raises the stored start count by one, so the 4 set above reads back as 5.
        Assert.Equal(5, pm.GetStartCount());
        pm.SetStageState("Burghof", PlayerManager.StageState.normal);   // as the map item does
        pm.SetStageVisited("Burghof");                                   // as GameManager does on entering
        PlayerManager.StageState state;
        Assert.True(pm.GetStageState("Burghof", out state));
        Assert.Equal(PlayerManager.StageState.visited, state);
        // The visited state is kept as the int 2 under the stage name plus "_stageState".
        Assert.Equal(2, PlayerPrefs.GetInt("Burghof_stageState", 0));
        pm.GotoUpdatePage();   // a tablet here
        Assert.True(Logged("[Application] OpenURL market://details?id=com.teldarix.wimmelburg"));
        // the shipped strings library does not carry the checksum the check wants
        TextAsset strings = (TextAsset)Resources.Load("Prefabs/stringsLib", typeof(TextAsset));
        Assert.Equal("stringLib_result_finalized", Encoding.ASCII.GetString(PlayerManager.CheckStringData(strings)));
    }

    [Theory]
    [InlineData(-1, false, PlayerManager.StageState.normal, -1)]                // never set: stays unset
    [InlineData((int)PlayerManager.StageState.disabled, true, PlayerManager.StageState.disabled, 3)]
    [InlineData(7, false, PlayerManager.StageState.normal, 0)]                  // no such state: warned, stored as 0
    public void SetStageVisitedOnlyTurnsANormalStage(int initial, bool known, PlayerManager.StageState after, int stored) {
        PlayerManager pm = null;
        TestLevel.Load(() => pm = Scenes.Add<PlayerManager>(Scenes.Obj("Player", null)));
        // An initial of -1 sets nothing, so the key is never written and GetStageState answers
        // false with state normal.
        if (initial >= 0) {
            pm.SetStageState("Markt", (PlayerManager.StageState)initial);
        }
        pm.SetStageVisited("Markt");
        PlayerManager.StageState state;
        Assert.Equal(known, pm.GetStageState("Markt", out state));
        Assert.Equal(after, state);
        Assert.Equal(stored, PlayerPrefs.GetInt("Markt_stageState", -1));
        // Only the row with 7, which is no declared state, may log the warning. Every other row
        // must log nothing.
        Assert.Equal(initial == 7, Logged("Unknown StageState to store in PlayerPrefs for stage 'Markt'"));
    }

    [Theory]
    [InlineData(0, SystemLanguage.German, SystemLanguage.German, false)]
    [InlineData(0, SystemLanguage.Catalan, SystemLanguage.Spanish, false)]
    [InlineData(0, SystemLanguage.Afrikaans, SystemLanguage.English, true)]
    [InlineData(3, SystemLanguage.German, SystemLanguage.Spanish, false)]   // the player's choice wins
    [InlineData(17, SystemLanguage.German, SystemLanguage.English, false)]  // a choice out of the list: English
    public void CurrentLanguageFromThePreferenceOrTheSystem(int custom, SystemLanguage system, SystemLanguage expected, bool warned) {
        PlayerPrefs.SetInt("customLanguage", custom);
        Application.systemLanguage = system;
        Assert.Equal(expected, PlayerManager.CurrentLanguage);
        // Only Afrikaans warns. Catalan maps to Spanish without a warning, and a stored choice
        // outside the list falls back to English, also without a warning.
        Assert.Equal(warned, Logged("Unsupported language... using default: English"));
    }

    // The string hash is randomized per process on .NET, so it never equals h: k is never parsed and prc gives -1.
    [Theory]
    [InlineData("0815", true)]
    [InlineData("4711", false)]
    [InlineData("", false)]
    public void PrcGivesMinusOneAndALeadingZeroClearsTheLicenceKeys(string str, bool cleared) {
        // Both keys are set first so that their removal shows. Only the string with a leading zero
        // removes them.
        PlayerPrefs.SetInt("jh456j45", 1);
        PlayerPrefs.SetInt("jh56jh868z2", 1);
        float val;
        Assert.Equal(-1f, PlayerManager.prc(str, out val));
        // val is 3.198 whatever str is, even though prc returns -1.
        Assert.Equal(3.198f, val);
        Assert.Equal(!cleared, PlayerPrefs.HasKey("jh456j45"));
        Assert.Equal(!cleared, PlayerPrefs.HasKey("jh56jh868z2"));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void StoreValidLicenseDateMarksAndAnswersWhetherNoOtherMarkIsSet(bool otherMark, bool valid) {
        if (otherMark) {
            PlayerPrefs.SetInt("jh456j45", 1);
        }
        // The second key is always written, but the answer is true only when the first key was
        // absent beforehand.
        Assert.Equal(valid, PlayerManager.StoreValidLicenseDate(1700000000));
        Assert.Equal(1, PlayerPrefs.GetInt("jh56jh868z2", 0));
    }
}
