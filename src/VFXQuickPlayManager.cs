/*
 * Plays named particle effects from a fixed list at given positions, reached through the static
 * Instance set in Awake. Start puts every listed effect on the foreground sorting layer. PlayVFX
 * finds the effect by name, records the name as playing and starts a coroutine that moves it,
 * waits two frame ends, plays and activates it, then clears the name. Repeat requests for the same
 * effect are dropped during that wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NGridBlocks;
using UnityEngine;

public class VFXQuickPlayManager : MonoBehaviour
{
    public static VFXQuickPlayManager Instance;

    public List<ParticleSystem> fxList;

    /// <summary>
    /// Names of effects whose Play coroutine hasn't finished; the list is created in Start, so
    /// PlayVFX needs Start to have run.
    /// </summary>
    private List<string> currentlyPlaying;

    void Awake ()
    {
        Instance = this;
    }

    void Start ()
    {
        currentlyPlaying = new List<string> ();

        foreach (ParticleSystem ps in fxList) {
            ps.renderer.sortingLayerName = "foreground";
            ps.renderer.sortingOrder = 2;
        }
    }

    void Update ()
    {
    }

    public void PlayVFX (string name, Vector3 pos, EBlockType type = EBlockType.GOLD)
    {
        // Positions below y = -4 are ignored and play nothing.
        if (pos.y < -4) {
            return;
        }

        if (currentlyPlaying.Contains (name)) {
            return;
        }

        int counter = 0;
        foreach (ParticleSystem ps in fxList) {
            if (ps.name.Equals (name)) {
                currentlyPlaying.Add (name);
                break;
            }
            counter++;
        }

        // If no effect has the given name, counter equals the list length and nothing plays.
        if (counter == fxList.Count) {
            return;
        }
        StartCoroutine (Play (fxList [counter], pos, type));
    }

    IEnumerator Play (ParticleSystem ps, Vector3 pos, EBlockType type)
    {
        ps.gameObject.transform.position = pos;
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();

        ps.Play ();
        ps.gameObject.SetActive (true);

        // Gold leaves the particle cap unchanged; Ballista caps it at 2 and every other type at 1,
        // set after Play has started.
        if (type != EBlockType.GOLD) {
            if (type == EBlockType.BALLISTA) {
                ps.maxParticles = 2;
            } else {
                ps.maxParticles = 1;
            }
        }

        currentlyPlaying.Remove (ps.name);
    }
}
