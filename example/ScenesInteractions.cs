// The example host: the Burghof stage's interactive objects: the rooster, a clickable object whose
// receivers walk it along an iTween path, flap its wings (a PackedSprite clip) and, half a second on, let it crow; three
// seconds on a Start2Stop link stops the wings. Its clickable logs each trigger (m_enableDebugLog); the host's Watch
// prints what it sees of it.
//
//   World/Rooster   at (5, -4, 19.7): MeshCollider quad, InteractorClickableObject "Rooster" (only when all are ready)
//                   -> RoosterWalk  InteractablePathAnimator on the iTweenPath "RoosterWalk" to (11, -4), 3 s, ease in-out
//                   -> RoosterWings InteractableSpriteAnimator (loop) on the PackedSprite's "flap" clip
//                   -> RoosterCrow  InteractableSoundPlayer (once, 3D), after 0.5 s
//                   -> RoosterWings Start2Stop (not Start2Start), after 3 s
using UnityEngine;

public static partial class Scenes {
    static partial void AddInteractions(GameObject stage) {
        GameObject go = Quad(Obj("Rooster", stage.transform.Find("World").gameObject), "Rooster");
        go.transform.localPosition = new Vector3(5f, -4f, -0.3f);
        go.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

        PackedSprite sprite = Add<PackedSprite>(go);
        TextureAnim flap = new TextureAnim();
        flap.name = "flap";
        flap.framerate = 12f;
        flap.spriteFrames = new CSpriteFrame[4];
        for (int i = 0; i < 4; i++) {
            flap.spriteFrames[i] = new CSpriteFrame();
            flap.spriteFrames[i].uvs = new Rect(i * 0.25f, 0f, 0.25f, 1f);
        }
        sprite.textureAnimations = new TextureAnim[] { flap };
        InteractableSpriteAnimator wings = Add<InteractableSpriteAnimator>(go, a => {
            a.m_name = "RoosterWings";
            a.m_playbackMode = InteractableSpriteAnimator.PlaybackMode.loop;
        });

        Vector3 start = go.transform.position;
        InteractablePathAnimator walk = Add<InteractablePathAnimator>(go, a => {
            a.m_name = "RoosterWalk";
            a.PathName = "RoosterWalk";
            a.m_totalTime = 3f;
            a.m_speedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            a.m_placeHereOnStart = true;
        });
        iTweenPath path = go.GetComponent<iTweenPath>();
        path.pathName = "RoosterWalk";
        path.nodes = new System.Collections.Generic.List<Vector3> { start, start + new Vector3(3f, 1f, 0f), start + new Vector3(6f, 0f, 0f) };

        InteractableSoundPlayer crow = Add<InteractableSoundPlayer>(go, s => {
            s.m_name = "RoosterCrow";
            s.m_audioClip = Clip("rooster_crow", 1.5f);
        });

        InteractableTarget stopWings = Link(wings, 3f);
        stopWings.m_Start2Start = false;
        stopWings.m_Start2Stop = true;
        InteractorClickableObject click = Clickable(go, "Rooster", Link(walk), Link(wings), Link(crow, 0.5f), stopWings);
        click.m_enableDebugLog = true;
        click.m_onlyWhenAllReady = true;
    }
}
