// Stand-in for Game Creator's Singleton and SaveLoadManager (GameCreator.Runtime.Common); save slots live in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameCreator.Runtime.Common
{
    internal static class SingletonRegistry
    {
        internal static readonly List<Action> Resets = new List<Action>();

        internal static void ResetAll()
        {
            foreach (Action reset in Resets) reset();
            Resets.Clear();
        }
    }

    // The instance lives on its own GameObject that survives scene loads.
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                    SingletonRegistry.Resets.Add(() => instance = null);
                }
                return instance;
            }
        }
    }

    public class SaveLoadManager : Singleton<SaveLoadManager>
    {
        // Slot -> build index of the scene that was active when the slot was saved.
        private static readonly Dictionary<int, int> Slots = new Dictionary<int, int>();

        internal static void ClearSlots() => Slots.Clear();

        public Task Save(int slot, Action callback = null)
        {
            Slots[slot] = SceneManager.GetActiveScene().buildIndex;
            callback?.Invoke();
            return Task.CompletedTask;
        }

        // Loads the scene with that index (starting the game over).
        public Task Restart(int sceneIndex, Action callback = null)
        {
            SceneManager.LoadScene(sceneIndex);
            callback?.Invoke();
            return Task.CompletedTask;
        }

        // Loads the scene saved in the slot; an empty slot loads nothing.
        public Task Load(int slot, Action callback = null)
        {
            if (Slots.TryGetValue(slot, out int sceneIndex))
            {
                SceneManager.LoadScene(sceneIndex);
            }
            callback?.Invoke();
            return Task.CompletedTask;
        }
    }
}
