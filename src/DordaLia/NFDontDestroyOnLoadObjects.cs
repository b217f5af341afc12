/*
 * A thin static wrapper that marks objects to survive scene loads; its constructor and reset hook
 * hold no state.
 */
using UnityEngine;

namespace DordaLia
{
    public class NFDontDestroyOnLoadObjects
    {
        public NFDontDestroyOnLoadObjects()
        {
            
        }
        
        public static void ResetStaticVariables()
        {
            
        }
        
        public static void AddObject(Object obj)
        {
            Object.DontDestroyOnLoad(obj);
        }
    }
}
