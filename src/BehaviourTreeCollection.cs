/*
 * Keeps loaded behaviour trees in a dictionary keyed by GetTreeName, so a full path and a bare
 * name find the same tree. Loading goes through a BehaviourTreeLoader given to the constructor or
 * to SetTreeLoader; without one, LoadTrees loads nothing. Instance creates a shared collection on
 * first use, and ResetStaticVariables drops it. GetTree can hand out a clone, so a caller can run
 * its own copy.
 */
using System;
using System.Collections.Generic;
using BTree;

/// <summary>
/// The loaded behaviour trees by name (the file name of their path); SubtreeNode finds its trees here.
/// </summary>
public class BehaviourTreeCollection
{
    /// <summary>
    /// GetTreeName strips at most one of these: the first one that matches, ignoring case.
    /// "Guard.json.txt" becomes "Guard.json".
    /// </summary>
    static readonly string[] s_Extensions = { ".xml", ".json", ".txt", ".bytes" };

    static BehaviourTreeCollection _instance;

    readonly Dictionary<string, BehaviourTree> _trees = new Dictionary<string, BehaviourTree>();
    BehaviourTreeLoader _loader;

    public BehaviourTreeCollection()
    {
    }

    public BehaviourTreeCollection(BehaviourTreeLoader loader)
    {
        _loader = loader;
    }

    public static BehaviourTreeCollection Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BehaviourTreeCollection();
            }
            return _instance;
        }
    }

    public static void ResetStaticVariables()
    {
        _instance = null;
    }

    public void SetTreeLoader(BehaviourTreeLoader loader)
    {
        _loader = loader;
    }

    /// <summary>
    /// Turns backslashes into slashes, keeps the text after the last slash and cuts one known
    /// extension. "AI\Boss\Intro.XML" gives "Intro"; null or empty comes back as is.
    /// </summary>
    public static string GetTreeName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }

        string name = path.Replace('\\', '/');
        int slash = name.LastIndexOf('/');
        if (slash >= 0)
        {
            name = name.Substring(slash + 1);
        }

        foreach (string extension in s_Extensions)
        {
            if (name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                return name.Substring(0, name.Length - extension.Length);
            }
        }
        return name;
    }

    public void AddTree(string name, BehaviourTree tree)
    {
        if (string.IsNullOrEmpty(name) || tree == null)
        {
            return;
        }
        // A later tree under the same name replaces the earlier one.
        _trees[GetTreeName(name)] = tree;
    }

    /// <summary>
    /// Loads the trees at the paths (those already loaded again unless skipLoaded) and calls onComplete once all
    /// are done: true when every tree could be had.
    /// </summary>
    public void LoadTrees(string[] paths, bool skipLoaded, Action<bool> onComplete)
    {
        // Without a loader nothing loads. onComplete gets true only for an empty array, and false
        // for null paths.
        if (_loader == null || paths == null)
        {
            if (onComplete != null)
            {
                onComplete(paths != null && paths.Length == 0);
            }
            return;
        }

        bool success = true;
        // Starts at one so that loads which answer at once can't reach zero before the loop ends;
        // the closing done() drops this guard, so onComplete runs only once. With two asynchronous
        // loads the count goes 1, 2, 3 in the loop, 2 after the closing done(), then 1 and 0 as
        // the loads return.
        int pending = 1;
        Action done = () =>
        {
            if (--pending == 0 && onComplete != null)
            {
                onComplete(success);
            }
        };

        foreach (string path in paths)
        {
            string name = GetTreeName(path);
            if (string.IsNullOrEmpty(name))
            {
                success = false;
                continue;
            }
            if (skipLoaded && _trees.ContainsKey(name))
            {
                continue;
            }

            ++pending;
            _loader.LoadTree(path, tree =>
            {
                if (tree == null)
                {
                    GARLETORDebug.LogError("Behaviour tree could not be loaded: " + path);
                    success = false;
                }
                else
                {
                    _trees[name] = tree;
                }
                done();
            });
        }
        done();
    }

    public BehaviourTree GetTree(string name, bool clone)
    {
        BehaviourTree tree;
        if (string.IsNullOrEmpty(name) || !_trees.TryGetValue(GetTreeName(name), out tree))
        {
            return null;
        }
        return clone ? tree.Clone() : tree;
    }

    public void UnloadTree(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            _trees.Remove(GetTreeName(name));
        }
    }
}
