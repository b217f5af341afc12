using System;
using System.Collections;
using BTree;
using UnityEngine;

/// <summary>
/// Loads tree files as text assets (from the asset bundles, else the resources) on the host's coroutines.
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
            onLoaded(Decode(LoadText(path)));
            return;
        }
        _host.StartCoroutine(LoadTreeAsync(path, onLoaded));
    }

    IEnumerator LoadTreeAsync(string path, Action<BehaviourTree> onLoaded)
    {
        ResourceRequest request = Resources.LoadAsync(path);
        while (!request.isDone)
        {
            yield return null;
        }

        TextAsset textAsset = request.asset as TextAsset;
        onLoaded(Decode(textAsset == null ? null : textAsset.text));
    }

    static string LoadText(string path)
    {
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        return textAsset == null ? null : textAsset.text;
    }
}
