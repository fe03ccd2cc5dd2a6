/*
 * Checks standalone battle and UI components by building GameObjects by hand, stepping frames or
 * seconds, and reading what the engine stubs record. These records include animator call lists,
 * MasterAudio.PlayedSounds, EngineHost.Log, the GUILayout and Gizmos draw lists, and events caught
 * with Listen. Unity messages and private fields are reached by reflection, through Call and
 * FieldInfo.SetValue. Several tests let one frame pass after adding a component and before sending
 * its EventManager event, so the component's start-up has run by the time the event arrives.
 */
using System.Collections.Generic;
using System.Reflection;
using DarkTonic.MasterAudio;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Battle effects and helper components.
public class EffectsTests : GameTestBase {
    static void Call(object target, string method, params object[] args) {
        // Finds an instance method by name, public or not, and invokes it; used for Unity messages
        // such as OnAnimatorMove and OnDrawGizmos that the engine would call itself.
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    [Fact]
    public void CameraShakeMovesWithinTheDefineAmountsThenReturns() {
        var camera = new GameObject("camera");
        camera.transform.localPosition = new Vector3(1, 2, 3);
        camera.AddComponent<ShakeCameraEventReceiver>();
        // One frame so the receiver's start-up runs before the event is sent.
        Frames(1);
        // As the loop uses it, x and y are the shake amplitudes and z is its duration.
        Vector3 high = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamHigh;

        EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, ShakeCameraParam.High);
        bool moved = false;
        // Samples each frame until two frames before the end. Each position must stay within the
        // amplitude plus 1e-4 of the start, e.g. x in [1 - high.x, 1 + high.x].
        for (float t = 0; t < high.z - 2 * FRAME; t += FRAME) {
            Vector3 p = camera.transform.localPosition;
            Assert.InRange(p.x, 1 - high.x - 1e-4f, 1 + high.x + 1e-4f);
            Assert.InRange(p.y, 2 - high.y - 1e-4f, 2 + high.y + 1e-4f);
            moved |= p != new Vector3(1, 2, 3);
            Frames(1);
        }
        Assert.True(moved);
        // Once the shake is over, the camera is back exactly at its start position.
        Seconds(0.2f);
        Assert.Equal(new Vector3(1, 2, 3), camera.transform.localPosition);
    }

    [Fact]
    public void SpTrailSendsExpOnceOnArrivalAndStops() {
        var exp = Listen(EventManager.EventID.BattleGetExp);
        var target = new GameObject("target");
        // The target is 70 units up, close enough to be reached within 2 s.
        target.transform.localPosition = new Vector3(0, 70, 0);
        var trail = new GameObject("trail").AddComponent<SpTrailMotion>();
        trail.targetPosition = target.transform;

        Seconds(2f);
        Assert.Single(exp);
        Vector3 stopped = trail.transform.localPosition;
        // Vector2.Distance drops z, so only the x/y gap to the target counts against targetRange.
        Assert.True(Vector2.Distance(stopped, target.transform.localPosition) <= trail.targetRange);
        Assert.True(trail.turnRate > 0);
        // Half a second more must leave the trail where it stopped, with no second exp event.
        Seconds(0.5f);
        Assert.Equal(stopped, trail.transform.localPosition);
    }

    [Fact]
    public void SpTrailGivesUpAfterThreeSeconds() {
        var exp = Listen(EventManager.EventID.BattleGetExp);
        var target = new GameObject("target");
        // 5000 units up is too far to reach. At 2.5 s no exp has been sent; by 3.5 s the trail has
        // given up, sent exp once anyway, destroyed itself and logged its maxFlyingTime message.
        target.transform.localPosition = new Vector3(0, 5000, 0);
        var trail = new GameObject("trail").AddComponent<SpTrailMotion>();
        trail.targetPosition = target.transform;

        Seconds(2.5f);
        Assert.Empty(exp);
        Seconds(1f);
        Assert.Single(exp);
        Assert.True(trail == null);
        Assert.Contains(EngineHost.Log, line => line.Contains("SpTrailMotion: maxFlyingTime"));
    }

    [Fact]
    public void VioletDropFliesToTargetThenSendsItsAmount() {
        var amounts = Listen(EventManager.EventID.UpdateVioletAmount);
        var target = new GameObject("target");
        target.transform.position = new Vector3(10, 20, 0);
        // Makes spSoundCounterMod drops, and the get-SP sound must play once across all of them.
        int mod = ZalvanoDefineScriptableObject.instance.spSoundCounterMod;
        int sounds = 0;
        for (int i = 0; i < mod; i++) {
            var go = new GameObject("violet");
            go.AddComponent<Animator>();
            var drop = go.AddComponent<VioletDropout>();
            drop.coinFlyTarget = target.transform;
            // Amounts 30, 31, 32 and so on, so each UpdateVioletAmount event matches its drop by
            // index.
            drop.Setup(30 + i, default(GameObjectPoolData));
            // Cleared per drop so that each drop's sounds are counted once.
            MasterAudio.PlayedSounds.Clear();
            drop.FlyToTarget();
            // FlyToTarget turns the drop's animator off before moving it.
            Assert.False(go.GetComponent<Animator>().enabled);
            Seconds(1.5f);
            // After 1.5 s the drop sits exactly on the target, is deactivated, and has sent its
            // amount.
            Assert.Equal(target.transform.position, go.transform.position);
            Assert.False(go.activeSelf);
            Assert.Equal(30L + i, (long)amounts[i][0]);
            sounds += MasterAudio.PlayedSounds.FindAll(s => s.Key == CoinDropout.SOUNDFX_GET_SP).Count;
        }
        // one sound every spSoundCounterMod drops
        Assert.Equal(1, sounds);
    }

    [Fact]
    public void AnimationEventsBecomeBattleEventsAndSounds() {
        var charEvents = Listen(EventManager.EventID.BattleCharAnimEvent);
        var mobEvents = Listen(EventManager.EventID.BattleMobAnimEvent);
        var shakes = Listen(EventManager.EventID.BattleShakeCameraEvent);
        var receiver = new GameObject("chara").AddComponent<ZalvanoAnimEventReceiver>();
        receiver.OnAnimSkillMultiple(1.5f);
        receiver.OnAnimShakeCamera(ShakeCameraParam.Medium);
        receiver.OnAnimPlaySound("hit");
        // OnAnimSkillMultiple becomes a BattleCharAnimEvent carrying SkillMultiple and the given
        // multiplier.
        Assert.Equal(new object[] { BattleAnimEvent.SkillMultiple, 1.5f }, charEvents[0]);
        Assert.Equal(ShakeCameraParam.Medium, shakes[0][0]);
        Assert.Contains(MasterAudio.PlayedSounds, s => s.Key == "hit");

        var partnerGo = new GameObject("partner");
        var partner = partnerGo.AddComponent<PartnerAnimController>();
        partner.animator = partnerGo.AddComponent<Animator>();
        // Partner attack events go out as BattleMobAnimEvent: the attack event carries
        // PartnerAtkMultiple with 1, and the end event carries PartnerAtkEnd.
        partner.OnAnimAtk();
        partner.OnAnimAtkEnd();
        Assert.Equal(new object[] { BattleAnimEvent.PartnerAtkMultiple, 1f }, mobEvents[0]);
        Assert.Equal(BattleAnimEvent.PartnerAtkEnd, mobEvents[1][0]);

        // Attack plays its state from time 0, shown by the "@0" suffix; Run(true) plays run and
        // Run(false) plays idle.
        partner.Attack();
        partner.Run(true);
        partner.Run(false);
        Assert.Equal(new[] {
            "Play:" + Animator.StringToHash("anim_pt_atk") + "@0",
            "Play:" + Animator.StringToHash("anim_pt_run"),
            "Play:" + Animator.StringToHash("anim_pt_idle") }, partner.animator.calls);
    }

    [Fact]
    public void PartnerMovesOutAfterTheStateLengthOrAtOnce() {
        var go = new GameObject("partner");
        var partner = go.AddComponent<PartnerAnimController>();
        partner.animator = go.AddComponent<Animator>();
        // Moveout plays the moveout state and returns its length. The object is destroyed once
        // that length has passed, which is checked 0.1 s on either side.
        float length = partner.Moveout();
        Assert.True(length > 0);
        Assert.Contains("Play:" + Animator.StringToHash("anim_pt_moveout"), partner.animator.calls);
        Seconds(length - 0.1f);
        Assert.False(go == null);
        Seconds(0.2f);
        Assert.True(go == null);

        var other = new GameObject("partner2").AddComponent<PartnerAnimController>();
        // With no animator assigned, Moveout(true) returns 0, and the object is gone after one
        // frame.
        Assert.Equal(0f, other.Moveout(true));
        Frames(1);
        Assert.True(other == null);
    }

    [Fact]
    public void RootMotionDividesByTheCanvasScale() {
        var canvas = new GameObject("canvas");
        // With the parent scaled (2, 4, 1), world (8, 8, 0) is local (8/2, 8/4, 0) = (4, 2, 0),
        // and that must hold after OnAnimatorMove.
        canvas.transform.localScale = new Vector3(2, 4, 1);
        var go = new GameObject("chara");
        go.transform.SetParent(canvas.transform, false);
        go.AddComponent<Animator>();
        go.AddComponent<RootMotionScript>();
        go.transform.position = new Vector3(8, 8, 0);

        Call(go.GetComponent<RootMotionScript>(), "OnAnimatorMove");
        Assert.Equal(new Vector3(4, 2, 0), go.transform.localPosition);
    }

    [Fact]
    public void QuestClearShowsThenSendsCompleteWhenTheSpineEnds() {
        var complete = Listen(EventManager.EventID.BattleShowQuestClearComplete);
        var go = new GameObject("questClear");
        var group = go.AddComponent<CanvasGroup>();
        // Alpha starts at 0 so the show can be seen setting it to 1.
        group.alpha = 0;
        var ui = go.AddComponent<QuestClearUI>();
        ui.skeletonGraphic = new GameObject("spine").AddComponent<SkeletonGraphic>();
        ui.blackAnim = new GameObject("black").AddComponent<Animator>();
        // One frame so the UI's start-up runs before BattleShowQuestClear is sent.
        Frames(1);

        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
        Assert.Equal(1f, group.alpha);
        Assert.Contains("Play:" + Animator.StringToHash("anim_ui_quest_clear"), ui.blackAnim.calls);
        Assert.Contains(MasterAudio.PlayedSounds, s => s.Key == QuestClearUI.SOUNDFX_QUEST_CLEAR);
        // Complete is not sent at once; it arrives within two frames, when the spine animation
        // ends, and the playlist volume is then 0.
        Assert.Empty(complete);
        Frames(2);
        Assert.Single(complete);
        Assert.Equal(0f, MasterAudio.PlaylistVolume);
    }

    [Fact]
    public void SkillCutinGoesFirstAndClosesAfterItsTime() {
        // Another UI is opened first, so the cut-in being child 0 shows it was put ahead of it.
        Open<InterConectUI>("UI/ui_inter_conect");
        var cutin = Open<ZalvanoSkillCutinUI>("UI/ui_skill_cutin");
        Assert.Same(cutin.transform, UIManager.instance.UIParent.GetChild(0));
        // It closes by itself between 2.0 and 2.5 s; a second cut-in closes within 0.5 s once
        // OnAnimCutinFinish is called.
        Seconds(2.0f);
        Assert.False(cutin == null);
        Seconds(0.5f);
        Assert.True(cutin == null);

        var second = Open<ZalvanoSkillCutinUI>("UI/ui_skill_cutin");
        second.OnAnimCutinFinish();
        Seconds(0.5f);
        Assert.True(second == null);
    }

    [Fact]
    public void OpeningMoviePlaysItsPath() {
        var player = new GameObject("movie").AddComponent<MoviePlayer>();
        player.streamingAssetsVideoPath = "/Video/opening.mp4";
        Frames(1);
        // The Handheld stub records each movie path played.
        EventManager.instance.SendEvent(EventManager.EventID.PlayOpeningMovie);
        Assert.Equal(new[] { "/Video/opening.mp4" }, Handheld.playedMovies);
    }

    [Fact]
    public void ErrorOverlayKeepsErrorsNewestFirst() {
        // The debug overlay lists only error logs, newest first, in GUILayout.drawn.
        new GameObject("debug").AddComponent<DebugManager>();
        Debug.LogError("first");
        Debug.Log("plain");
        Debug.LogError("second");
        Frames(1);
        string shown = string.Join("", GUILayout.drawn);
        Assert.DoesNotContain("plain", shown);
        Assert.True(shown.IndexOf("second") < shown.IndexOf("first"));

        // PlayerPosForEditor's gizmo is a red sphere of radius 0.5 at its position.
        var pos = new GameObject("pos").AddComponent<PlayerPosForEditor>();
        pos.transform.position = new Vector3(1, 2, 3);
        Call(pos, "OnDrawGizmos");
        Assert.Equal("Sphere " + new Vector3(1, 2, 3) + " r=0.5 " + Color.red, Gizmos.drawn[0]);
    }

    [Fact]
    public void GradientColoursFromBottomToTopByHeight() {
        var gradient = new GameObject("text").AddComponent<TextGradient>();
        // Heights 0, 10 and 5 span 0 to 10. y 0 takes the bottom colour, 10 the top, and 5 the
        // midpoint (100, 50, 50), each channel halfway.
        gradient.topColor = new Color32(200, 100, 0, 255);
        gradient.bottomColor = new Color32(0, 0, 100, 255);
        var vh = new VertexHelper();
        // The middle height is added last, so the result does not rest on vertex order.
        foreach (float y in new[] { 0f, 10f, 5f }) {
            vh.AddVert(new Vector3(0, y, 0), Color.white, new Vector4());
        }
        gradient.ModifyMesh(vh);
        var v = new UIVertex();
        vh.PopulateUIVertex(ref v, 0);
        Assert.Equal(new Color32(0, 0, 100, 255), v.color);
        vh.PopulateUIVertex(ref v, 1);
        Assert.Equal(new Color32(200, 100, 0, 255), v.color);
        vh.PopulateUIVertex(ref v, 2);
        Assert.Equal(new Color32(100, 50, 50, 255), v.color);
    }

    [Fact]
    public void LocalizedComponentsFollowTheLanguage() {
        // The label fills its text after one frame and follows later SetLanguage calls without
        // further frames.
        LocalizationManager.instance.SetLanguage(Language.English);
        var go = new GameObject("label");
        var text = go.AddComponent<Text>();
        var label = go.AddComponent<ZalvanoLocalizationText>();
        label.text = text;
        label.localizationID = "ITEM_NAME_1";
        Frames(1);
        string english = text.text;
        Assert.Equal(LocalizationManager.instance.GetString("ITEM_NAME_1"), english);
        LocalizationManager.instance.SetLanguage(Language.Japanese);
        Assert.NotEqual(english, text.text);
        Assert.Equal(LocalizationManager.instance.GetString("ITEM_NAME_1"), text.text);

        // A LocalizationText with no ID logs a message naming localizationID. Once given an ID,
        // the next language change sets its text to GetString(id, true).
        var plain = new GameObject("empty").AddComponent<LocalizationText>();
        Assert.Contains(EngineHost.Log, line => line.Contains("localizationID"));
        plain.localizationID = "ITEM_NAME_1";
        LocalizationManager.instance.SetLanguage(Language.English);
        Assert.Equal(LocalizationManager.instance.GetString("ITEM_NAME_1", true), plain.text);
    }

    [Fact]
    public void LocalizedImageShowsTheSpriteOfTheLanguage() {
        LocalizationManager.instance.SetLanguage(Language.Chinese_CN);
        var image = new GameObject("image").AddComponent<Image>();
        var sprites = new Sprite[4];
        for (int i = 0; i < 4; i++) {
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }
        var localized = image.gameObject.AddComponent<LocalizationImage>();
        // The image and its per-language sprite list are private fields, set before the first
        // frame; with Chinese_CN, sprites[1] must be shown.
        typeof(LocalizationImage).GetField("thisImage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(localized, image);
        typeof(LocalizationImage).GetField("listLocalizationSprite", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(localized, sprites);
        Frames(1);
        Assert.Same(sprites[1], image.sprite);
    }

    static ZalvanoTypewriterEffect Typewriter(string text, out Text comp) {
        // Puts a Text holding the full line and the typewriter on the same object.
        var go = new GameObject("typewriter");
        comp = go.AddComponent<Text>();
        comp.text = text;
        return go.AddComponent<ZalvanoTypewriterEffect>();
    }

    [Fact]
    public void TypewriterSkipsWholeTagsAndClosesAnOpenOne() {
        LocalizationManager.instance.SetLanguage(Language.Japanese);
        var effect = Typewriter("ab<color=#ff0000>cd</color>e", out Text text);
        int finished = 0;
        var shown = new List<string>();
        effect.StartEffect(() => finished++);
        // Keeps each distinct text seen over 60 frames.
        for (int i = 0; i < 60; i++) {
            if (shown.Count == 0 || shown[shown.Count - 1] != text.text) {
                shown.Add(text.text);
            }
            Frames(1);
        }
        // A colour tag and its closing tag come in one step: right after "ab" the empty pair
        // appears, so what is shown keeps the tag closed.
        Assert.Equal(new[] { "a", "ab", "ab<color=#ff0000></color>", "ab<color=#ff0000>c</color>",
            "ab<color=#ff0000>cd</color>", "ab<color=#ff0000>cd</color>e" }, shown);
        Assert.Equal(1, finished);
        // FinishEffect after completion does not run the callback again.
        effect.FinishEffect();
        Assert.Equal(1, finished);

        // a finish callback may start the next line, which then types on
        text.text = "xy";
        // The finish callback sets new text and restarts the effect; the second run types "uv",
        // and its own callback brings finished to 2.
        effect.StartEffect(() => { text.text = "uv"; effect.StartEffect(() => finished++); });
        Frames(20);
        Assert.Equal("uv", text.text);
        Assert.Equal(2, finished);
    }

    [Fact]
    public void TypewriterWrapsEnglishAtTheMaximumWidth() {
        LocalizationManager.instance.SetLanguage(Language.English);
        var effect = Typewriter("aaaa bbbb cccc", out Text text);
        text.text = "aaaa bbbb";
        // The width limit is that of "aaaa bbbb", so the full line must wrap.
        effect.preferredWidthMax = text.preferredWidth;
        text.text = "aaaa bbbb cccc";
        int finished = 0;
        var shown = new List<string>();
        effect.StartEffect(() => finished++);
        for (int i = 0; i < 60; i++) {
            shown.Add(text.text);
            Frames(1);
        }
        // While typing, a break is put after "aaaa " before the next word overflows, and the final
        // text is "aaaa\nbbbb \ncccc".
        Assert.Contains("aaaa \n", shown);
        Assert.Equal("aaaa\nbbbb \ncccc", text.text);
        Assert.Equal(1, finished);

        // a newline put in before a colour tag moves the tag too, so it is still skipped whole
        text.text = "aaaa bbbb <color=#ff0000>cccc</color>";
        shown.Clear();
        effect.StartEffect();
        for (int i = 0; i < 60; i++) {
            shown.Add(text.text);
            Frames(1);
        }
        // No frame may show the tag cut apart by an inserted newline.
        Assert.DoesNotContain(shown, x => x.Contains("#ff0000<"));
        Assert.Equal("aaaa\nbbbb \n<color=#ff0000>cccc</color>", text.text);
    }

    [Fact]
    public void DialogRowShowsTheLanguageAndSizesItself() {
        LocalizationManager.instance.SetLanguage(Language.English);
        var row = new GameObject("row").AddComponent<DialogUItem>();
        row.layoutElement = row.gameObject.AddComponent<LayoutElement>();
        row.textName = new GameObject("name").AddComponent<Text>();
        row.textDialog = new GameObject("dialog").AddComponent<Text>();
        row.textDialog.gameObject.AddComponent<Outline>();
        // In English the english_ fields are shown, and the literal backslash-n in english_value1
        // becomes a real newline.
        var data = new DialogData { value0 = "tw", value1 = "tw", english_value0 = "Girl", english_value1 = "Hi\\nthere" };
        row.Setup(data, 3);
        Assert.Equal("Girl", row.textName.text);
        Assert.Equal("Hi\nthere", row.textDialog.text);
        // Row height is the name height plus the dialog height plus 10.
        Assert.Equal(row.textName.preferredHeight + row.textDialog.preferredHeight + 10, row.layoutElement.preferredHeight);
        Assert.True(row.textDialog.preferredHeight > row.textName.preferredHeight);

        // SetCurrentDialog(true) activates an inactive row and tints the dialog (255, 241, 190);
        // false sets it back to white.
        row.gameObject.SetActive(false);
        row.SetCurrentDialog(true);
        Assert.True(row.gameObject.activeSelf);
        Assert.Equal(new Color(1, 241 / 255f, 190 / 255f), row.textDialog.color);
        row.SetCurrentDialog(false);
        Assert.Equal(Color.white, row.textDialog.color);
    }

    [Fact]
    public void PolygonImageUsesTheSpriteVertices() {
        var image = new GameObject("image").AddComponent<Image>();
        image.rectTransform.sizeDelta = new Vector2(100, 100);
        var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
        // A 2 × 2 sprite whose geometry is the triangle (0,0), (2,0), (1,2), drawn in a 100 × 100
        // rect.
        sprite.OverrideGeometry(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 2) }, new ushort[] { 0, 1, 2 });
        image.sprite = sprite;
        var polygon = image.gameObject.AddComponent<PolygonImage>();
        var vh = new VertexHelper();
        foreach (var p in new[] { new Vector2(-50, -50), new Vector2(-50, 50), new Vector2(50, 50), new Vector2(50, -50) }) {
            vh.AddVert(p, Color.white, new Vector4());
        }
        // The quad is replaced by the triangle mapped into the rect: (0,0) to (-50,-50), (2,0) to
        // (50,-50) and (1,2) to (0,50).
        polygon.ModifyMesh(vh);
        var stream = new List<UIVertex>();
        vh.GetUIVertexStream(stream);
        Assert.Equal(new Vector3[] { new Vector3(-50, -50, 0), new Vector3(50, -50, 0), new Vector3(0, 50, 0) }, stream.ConvertAll(v => v.position).ToArray());

        // For a sliced image the mesh is left alone: one vertex in, one out.
        image.type = Image.Type.Sliced;
        var quad = new VertexHelper();
        quad.AddVert(Vector3.zero, Color.white, new Vector4());
        polygon.ModifyMesh(quad);
        Assert.Equal(1, quad.currentVertCount);
    }

    [Fact]
    public void KeptObjectSurvivesASceneChange() {
        var kept = new GameObject("kept");
        kept.AddComponent<DontDestroyOnLoad>();
        var dropped = new GameObject("dropped");
        var op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("HomeTop");
        // Steps frames until the load is done, then one more; only the object with
        // DontDestroyOnLoad must remain.
        Frames(() => op.isDone);
        Frames(1);
        Assert.False(kept == null);
        Assert.True(dropped == null);
    }
}
