// The example host: the Burghof stage's aux bundles, streamed by SceneBundleManager by what the camera sees.
// Each is a bundle file (a placeholder in StreamingAssets/assetbundles) whose main asset is a prefab built here, its
// table entry in the stage's SceneBundleManager as the build tool (SceneBundleManager.CreateBundleData) leaves it:
// bounds from its renderers, and an OnOffComponents on the bundle's root naming what is told OnScreen/OffScreen.
//
// On the stage's world plane z = 20, seen from the camera at (0, 0, -6.4) (view about x -20..20), which scrolls about
// x -5..5 (CameraScrolling's limits at that zoom):
//   Burghof_auxWest     x -30..-24, left of the start view: houses, flags (a SpriteManager's SkinnedMeshRenderer with
//                       SpriteManagerUpdater), fountain (InteractableSoundPlayer, looping)
//   Burghof_auxMarket   x -11..-5, in the start view: stalls, flags, BellRope (InteractorClickableObject) -> BellLink
//                       (InteractableCrossBundleLinker to "BurghofCastleBell")
//   Burghof_auxEast     x 24..30, right of the start view: mill, flags, mill wheel (InteractableSoundPlayer, looping)
//   Burghof_auxCastle   persistent, above the start view: castle, CastleBell (InteractableSoundPlayer with the interaction
//                       ID "BurghofCastleBell": the bell rope in the market bundle rings it)
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes {
    // The aux bundles' prefabs registered for their files, their entries set in the stage's SceneBundleManager.
    static partial void AddStreaming(GameObject stage) {
        List<SceneAssetbundle> aux = new List<SceneAssetbundle>();
        // Passing aux.Count before each Add numbers the entries 0, 1, 2, 3, the same as their
        // places in m_auxBundles.
        aux.Add(AuxBundle(aux.Count, "Burghof_auxWest", new Vector3(-27f, 0f, 20f), false, go => {
            Quad(Obj("Houses", go), "West_Houses").transform.localScale = new Vector3(6f, 4f, 1f);
            AuxFlags(go, new Vector3(0f, 2.5f, -0.1f));
            AuxSound(go, "Fountain", new Vector3(2f, -1.5f, -0.1f), Clip("fountain", 4f), true);
        }));
        aux.Add(AuxBundle(aux.Count, "Burghof_auxMarket", new Vector3(-8f, -6f, 20f), false, go => {
            Quad(Obj("Stalls", go), "Market_Stalls").transform.localScale = new Vector3(6f, 3f, 1f);
            AuxFlags(go, new Vector3(0f, 2f, -0.1f));
            GameObject rope = Quad(Obj("BellRope", go), "Market_BellRope");
            rope.transform.localPosition = new Vector3(2f, 0f, -0.2f);
            InteractableCrossBundleLinker link = Add<InteractableCrossBundleLinker>(Obj("BellLink", rope), l => {
                l.m_name = "BellLink";
                // Must equal the castle bell's m_interactionID in another bundle; the rope reaches
                // the bell only through this ID.
                l.m_referenceID = "BurghofCastleBell";
            });
            Clickable(rope, "BellRope", Link(link)).m_enableDebugLog = true;
        }));
        aux.Add(AuxBundle(aux.Count, "Burghof_auxEast", new Vector3(27f, 0f, 20f), false, go => {
            Quad(Obj("Mill", go), "East_Mill").transform.localScale = new Vector3(6f, 4f, 1f);
            AuxFlags(go, new Vector3(0f, 2.5f, -0.1f));
            AuxSound(go, "MillWheel", new Vector3(2f, -1f, -0.1f), Clip("mill_wheel", 3f), true);
        }));
        // Persistent: the only bundle not streamed in and out by view. z = 20.2 sits just behind
        // the other bundles on the plane.
        aux.Add(AuxBundle(aux.Count, "Burghof_auxCastle", new Vector3(0f, 7f, 20.2f), true, go => {
            Quad(Obj("Castle", go), "Castle").transform.localScale = new Vector3(10f, 5f, 1f);
            InteractableSoundPlayer bell = AuxSound(go, "CastleBell", new Vector3(0f, 1f, -0.1f), Clip("castle_bell", 3f), false);
            bell.m_3DSound = false;
            Set(bell, "m_interactionID", "BurghofCastleBell");
        }));
        // The SceneBundleManager is made by BundleManager in BuildBurghof before AddStreaming
        // runs.
        stage.transform.Find("SceneBundleManager").GetComponent<SceneBundleManager>().m_auxBundles = aux.ToArray();
    }

    // An aux bundle: its prefab (root at pos) registered for its files, and its entry: bounds around its renderers, as
    // AssetData.UpdateBounds gives them, and the OnOffComponents the build tool adds to the bundle's root.
    static SceneAssetbundle AuxBundle(int index, string name, Vector3 pos, bool persistent, Action<GameObject> build) {
        GameObject prefab = Player.Prefab(name, go => {
            go.transform.position = pos;
            build(go);
            // Collected after build, including inactive children, so every InteractionBase that
            // asks for OffScreen is listed.
            List<InteractionBase> notified = new List<InteractionBase>();
            foreach (InteractionBase ib in go.GetComponentsInChildren<InteractionBase>(true)) {
                if (ib.NotifyWhenOffscreen) {
                    notified.Add(ib);
                }
            }
            Add<OnOffComponents>(go, o => o.m_components = notified.ToArray());
        });
        RegisterBundle(name, prefab);
        // Starting at pos with zero size keeps pos inside the bounds. A bundle without renderers
        // gets a point at pos.
        Bounds bounds = new Bounds(pos, Vector3.zero);
        foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>(true)) {
            bounds.Encapsulate(r.bounds);
        }
        SceneAssetbundle sab = BundleEntry(name, index);
        // The quads are flat in z, so the box gets 0.125 on each side. For the castle at z = 20.2
        // the box runs 20.075..20.325.
        sab.m_boundsMin = bounds.min - new Vector3(0f, 0f, 0.125f);
        sab.m_boundsMax = bounds.max + new Vector3(0f, 0f, 0.125f);
        sab.m_persistent = persistent;
        return sab;
    }

    // Flags drawn by a SpriteManager: its SkinnedMeshRenderer, switched on and off by SpriteManagerUpdater.
    static void AuxFlags(GameObject parent, Vector3 localPos) {
        GameObject go = Obj("FlagsSpriteManager", parent);
        go.transform.localPosition = localPos;
        go.transform.localScale = new Vector3(3f, 1f, 1f);
        SkinnedMeshRenderer smr = Add<SkinnedMeshRenderer>(go);
        smr.sharedMesh = Helper.GetSimpleQuad();
        smr.sharedMaterial = Material(parent.name + "_Flags");
        Add<SpriteManager>(go);
        Add<SpriteManagerUpdater>(go, u => u.m_enableDebugLog = true);
    }

    static InteractableSoundPlayer AuxSound(GameObject parent, string name, Vector3 localPos, AudioClip clip, bool loop) {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = localPos;
        return Add<InteractableSoundPlayer>(go, s => {
            s.m_name = name;
            s.m_audioClip = clip;
            s.m_playbackMode = loop ? InteractableSoundPlayer.PlaybackMode.loop : InteractableSoundPlayer.PlaybackMode.once;
            // Looping sounds (fountain, mill wheel) start themselves. A one-shot, like the bell,
            // plays only when triggered.
            s.m_playOnStart = loop;
        });
    }
}
