using System;
using System.Collections;
using BTree;
using JalleMex;
using UnityEngine;

/// <summary>
/// Loads tree files as text assets through the resource loader (from the asset bundles, else the resources),
/// waiting on the host's coroutines.
/// </summary>
public class BehaviourTreeLoaderBundles : BehaviourTreeLoader
{
    readonly MonoBehaviour _host;

    public BehaviourTreeLoaderBundles(MonoBehaviour host)
    {
        _host = host;
    }

    public override void LoadTree(string path, Action<BehaviourTree> onLoaded)
    {
        if (_host == null)
        {
            TextAsset textAsset = ResourceLoader.LoadAsset(path) as TextAsset;
            onLoaded(Decode(textAsset == null ? null : textAsset.text));
            return;
        }
        _host.StartCoroutine(LoadTreeAsync(path, onLoaded));
    }

    IEnumerator LoadTreeAsync(string path, Action<BehaviourTree> onLoaded)
    {
        bool done = false;
        TextAsset textAsset = null;
        ResourceLoader.Instance.LoadAsync(path, (loadedPath, asset) =>
        {
            textAsset = asset as TextAsset;
            done = true;
        });

        while (!done)
        {
            yield return null;
        }
        onLoaded(Decode(textAsset == null ? null : textAsset.text));
    }
}
