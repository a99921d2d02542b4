/*
 * Runs a hard load as a visual-scripting instruction. It reads the loading scene and the slot,
 * then hands them to a persistent helper object. The helper's coroutine awaits the save manager's
 * Restart into the loading scene, holds for a minimum real time, awaits Load from the slot, and
 * then destroys itself. Audio is muted for the whole sequence and restored at the end. The
 * instruction itself returns at once, so callers do not wait for the load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Threading.Tasks;
using GameCreator.Runtime.Common;

namespace GameCreator.Runtime.VisualScripting
{
    [Serializable]
    [Version(0, 1, 1)]

    [Title("Hard Load")]
    [Description("Transitions to a loading screen, resets the game to its default values, and then loads a previously saved state. The loading screen is displayed for a minimum duration to ensure a smooth visual transition.")]

    [Category("Storage/Hard Load")]

    [Parameter("Loading Scene", "The scene used as a loading screen during the transition")]
    [Parameter("Save Slot", "ID number to load the game from. It can range between 1 and 9999")]
    [Parameter("Min Display Time", "Minimum seconds the loading screen stays visible")]

    [Keywords("Load", "Save", "Reset", "Profile", "Slot", "Game", "Session", "Hard")]
    [Image(typeof(IconDiskSolid), ColorTheme.Type.TextNormal)]
    public class InstructionCommonHardLoad : Instruction
    {
        [SerializeField] private PropertyGetScene m_LoadingScene = GetSceneActive.Create;
        [SerializeField] private PropertyGetInteger m_SaveSlot = new PropertyGetInteger(1);
        [SerializeField] private float m_MinDisplayTime = 2.0f;

        public override string Title => $"Hard load from slot {this.m_SaveSlot}";

        protected override Task Run(Args args)
        {
            int loadingSceneIndex = this.m_LoadingScene.Get(args);
            int saveSlot = (int)this.m_SaveSlot.Get(args);
            float minDisplayTime = this.m_MinDisplayTime;

            // The helper survives the scene changes made by Restart, so its coroutine keeps
            // running after the current scene unloads.
            GameObject runnerObject = new GameObject("[HardLoad Runner]");
            GameObject.DontDestroyOnLoad(runnerObject);

            HardLoadRunner runner = runnerObject.AddComponent<HardLoadRunner>();
            runner.Execute(loadingSceneIndex, saveSlot, minDisplayTime);

            // Returns before the load finishes; the sequence carries on in the runner.
            return Task.CompletedTask;
        }
    }

    // MONOBEHAVIOUR -------------------------------------------------------------------------------

    internal class HardLoadRunner : MonoBehaviour
    {
        public void Execute(int loadingSceneIndex, int saveSlot, float minDisplayTime)
        {
            this.StartCoroutine(this.RunSequence(loadingSceneIndex, saveSlot, minDisplayTime));
        }

        private IEnumerator RunSequence(int loadingSceneIndex, int saveSlot, float minDisplayTime)
        {
            // Unscaled time keeps the minimum display working even when timeScale is zero.
            float startTime = Time.unscaledTime;

            // Mute audio during scene transition
            float previousVolume = AudioListener.volume;
            AudioListener.volume = 0f;
            
            // Each task is polled once per frame rather than awaited, so the coroutine keeps the
            // order of steps. A faulted task also counts as completed, so the sequence moves on.
            Task restartTask = Singleton<SaveLoadManager>.Instance.Restart(loadingSceneIndex, null);
            while (!restartTask.IsCompleted) yield return null;

            while (Time.unscaledTime - startTime < minDisplayTime) yield return null;

            // By now at least minDisplayTime has passed since the start. With 2 s and a 0.5 s
            // restart, the previous loop waited about 1.5 s more; a restart longer than 2 s adds
            // no wait.
            Task loadTask = Singleton<SaveLoadManager>.Instance.Load(saveSlot, null);
            while (!loadTask.IsCompleted) yield return null;
            
            // RESTORE AUDIO before destroying
            AudioListener.volume = previousVolume;

            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
}
