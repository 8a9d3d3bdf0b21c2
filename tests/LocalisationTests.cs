// Localisation and fonts: LocaStringProvider's strings in the player's language (the customLanguage preference),
// TextMeshContentSelector's text, font and size, FontManager's per-language fonts and class colours, EditorLocaChecker's
// buttons and SetTextTester's keys.
using UnityEngine;
using Xunit;

public class LocalisationTests : GameTest {
    // A text of the game's level 1, as a scene holds it: a TextMesh with a content selector.
    static TextMeshContentSelector Text(string stringID, FontManager.FontClass fontClass) {
        GameObject go = Scenes.Obj("Text", null);
        Scenes.Add<TextMesh>(go);
        return Scenes.Add<TextMeshContentSelector>(go, t => {
            t.m_stringID = stringID;
            t.m_fontClass = fontClass;
        });
    }

    [Fact]
    public void TheCustomLanguageChangesWhatATextShows() {
        // Value 1 gives the German strings here, and 2 gives the English ones.
        PlayerPrefs.SetInt("customLanguage", 1);
        Boot("8.0 click StageTarget_Burghof");
        RunTo(17f);
        TextMesh tutorial = GameObject.Find("TutorialText").GetComponent<TextMesh>();
        TextMeshContentSelector selector = tutorial.GetComponent<TextMeshContentSelector>();
        Assert.Equal("Wische mit dem Finger, um dich in der Stadt umzusehen.", tutorial.text);
        Assert.Equal("Latin_Tutorial_1_32", tutorial.font.name);
        Assert.Equal(32f, selector.m_fontSize);

        PlayerPrefs.SetInt("customLanguage", 2);
        // Initialize reads the preference again, so the change shows without a restart.
        selector.Initialize("tut_01");
        Assert.Equal("Swipe with your finger to look around the town.", tutorial.text);
        Assert.Equal(SystemLanguage.English, LocaStringProvider.CurrentLanguage);

        // An unknown id is shown as the id itself and logged.
        selector.Initialize("tut_99");
        Assert.Equal("tut_99", tutorial.text);
        Assert.True(Logged("string id not found: tut_99"));
    }

    // Without a preference: the system language's strings; a language without strings (Catalan: Spanish) falls back to
    // English. (PlayerManagerTests take CurrentLanguage through its other cases.)
    [Theory]
    [InlineData(SystemLanguage.German, "Tippe die Dinge an und schau, was passiert!")]
    [InlineData(SystemLanguage.Catalan, "Tap on things and see what happens!")]
    public void WithoutAPreferenceTheSystemLanguageElseEnglish(SystemLanguage system, string text) {
        Boot(() => Application.systemLanguage = system);
        Run(0.5f);
        TextMeshContentSelector selector = Text("tut_00", FontManager.FontClass.Tutorial);
        // One more step so that the selector has filled its mesh.
        Run(0.1f);
        Assert.Equal(text, selector.GetComponent<TextMesh>().text);
    }

    // The example's fonts: a Latin and an Asian group. A class colour other than the font material's makes an instance.
    [Theory]
    [InlineData(SystemLanguage.German, "Latin", true)]
    [InlineData(SystemLanguage.Japanese, "Asian", false)]
    [InlineData(SystemLanguage.Arabic, "Latin", false)]     // no group has it: the first
    public void FontsFollowTheLanguageAndColoursTheClass(SystemLanguage language, string group, bool fontInClassColour) {
        Boot();
        RunTo(0.5f);
        FontManager fonts = Find<FontManager>();
        Color colour = fonts.m_fontClassColors[(int)FontManager.FontClass.Tutorial];
        Material fontMaterial = fonts.m_fonts[group == "Latin" ? 0 : 1].fonts[(int)FontManager.FontClass.Tutorial].material;
        // The font material in the class colour is used as it is; in any other colour, the mesh
        // gets its own material in the class colour and the font's material is left alone.
        fontMaterial.color = fontInClassColour ? colour : Color.white;
        TextMesh mesh = Scenes.Add<TextMesh>(Scenes.Obj("Text", null));
        FontManager.SetFont(ref mesh, FontManager.FontClass.Tutorial, language);
        Assert.Equal(group + "_Tutorial_1_32", mesh.font.name);
        Assert.Equal(colour, mesh.renderer.sharedMaterial.color);
        Assert.Equal(fontInClassColour, mesh.renderer.sharedMaterial == fontMaterial);
        Assert.Equal(fontInClassColour ? colour : Color.white, fontMaterial.color);
        // Only the language that no group lists is logged.
        Assert.Equal(language == SystemLanguage.Arabic, Logged("No font has this language assigned: Arabic"));
    }

    // EditorLocaChecker's buttons (GUI space): languages << >> at y 60, strings << >> at y 160.
    [Fact]
    public void TheLocaCheckerCyclesLanguagesAndStrings() {
        // x 180 is the >> button and x 70 is <<. Screen y 693 is the language row and 593 the
        // string row, because GUI y counts from the top.
        Boot("1.0 click 180 693", "1.5 click 180 593", "2.0 click 180 693", "2.5 click 70 593", "3.0 click 70 593");
        RunTo(0.5f);
        TextMeshContentSelector text = Text("tut_00", FontManager.FontClass.Credits);
        Scenes.Add<EditorLocaChecker>(Scenes.Obj("EditorLocaChecker", null), c => {
            c.languageArray = new SystemLanguage[] { SystemLanguage.German, SystemLanguage.English };
            c.m_textMeshContentSelector = new TextMeshContentSelector[] { text };
        });
        TextMesh mesh = text.GetComponent<TextMesh>();
        RunTo(1.2f);
        Assert.Equal("Tap on things and see what happens!", mesh.text);
        RunTo(1.7f);
        Assert.Equal("Swipe with your finger to look around the town.", mesh.text);
        RunTo(2.2f);    // after the last language, the first
        Assert.Equal("Wische mit dem Finger, um dich in der Stadt umzusehen.", mesh.text);
        RunTo(2.7f);
        Assert.Equal("Tippe die Dinge an und schau, was passiert!", mesh.text);
        RunTo(3.2f);    // before the first string, the last
        Assert.Equal("Unsere kleinen Tester", mesh.text);
    }

    [Fact]
    public void SetTextTesterKeysChangeSizeAndStyle() {
        // Two Plus and one Minus leave one step of 10 points; A switches the style to bold.
        Boot("1.0 key Plus", "1.2 key Plus", "1.4 key Minus", "1.6 key A");
        RunTo(0.5f);
        GameObject go = Scenes.Obj("SetTextTester", null);
        TextMesh mesh = Scenes.Add<TextMesh>(go);
        Scenes.Add<SetTextTester>(go, t => t.m_textSource = new TextAsset("Wimmelburg"));
        RunTo(0.6f);
        Assert.Equal("Wimmelburg", mesh.text);
        Assert.Equal("Latin_Credits_1_32", mesh.font.name);
        int size = mesh.fontSize;
        RunTo(2f);
        Assert.Equal(size + 10, mesh.fontSize);
        Assert.Equal(FontStyle.Bold, mesh.fontStyle);
    }
}
