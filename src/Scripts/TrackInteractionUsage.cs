/*
 * Keeps one static, duplicate-free list of InteractionBase instances, shared across the whole
 * process. The list is created lazily, and callers read it through a count or a copied array.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackInteractionUsage
{
    /// <summary>
    /// This stays null until first use; GetCount reports 0 while it is null instead of creating it.
    /// </summary>
    private static List<InteractionBase> s_allSceneInteractionBases;
    
    public static void AddInteraction( InteractionBase iab )
    {
        if ( s_allSceneInteractionBases == null )
        {
            s_allSceneInteractionBases = new List<InteractionBase>();
        }

        // Each instance is stored at most once, so adding it twice and then removing it once
        // clears it.
        if ( false == s_allSceneInteractionBases.Contains(iab) )
        {
            s_allSceneInteractionBases.Add(iab);
        }
    }

    public static void RemoveInteraction( InteractionBase iab )
    {
        if ( s_allSceneInteractionBases == null )
        {
            s_allSceneInteractionBases = new List<InteractionBase>();
        }

        if ( s_allSceneInteractionBases.Contains( iab ) )
        {
            s_allSceneInteractionBases.Remove( iab );
        }
    }

    public static int GetCount()
    {
        if ( s_allSceneInteractionBases != null )
        {
            return s_allSceneInteractionBases.Count;
        }

        return 0;
    }
    
    public static InteractionBase[] GetList()
    {
        if ( s_allSceneInteractionBases == null )
        {
            s_allSceneInteractionBases = new List<InteractionBase>();
        }

        // ToArray returns a snapshot, so callers can iterate it while entries are added or
        // removed.
        return s_allSceneInteractionBases.ToArray();
    }
}
