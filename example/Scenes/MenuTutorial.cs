// The menu tutorial (TutorialsManager on MainMenu/MenuTutorial), what the scene file holds for it: one job per
// tutorial state 20..28, each showing its hint (TutorialStep20..28) and hiding the others. 20: play a match (its win
// in tutorial mode saves 21, EndMatchManager); 21: tap the first chest (ChestHint: OpenChest); 22: the chest's
// rewards, closed by the reward panel's close button (OpenChestManager.CLoseChest); 23: open the strategy page
// (StrategyHint); 24 and 25: drag a deck card onto a reserve card, twice (StrategyManager; the hand plays its drag
// while a card is dragged, DragAndDropSnap); 26: save the deck (SaveHint); 27: close the page (CloseHint); 28: the
// last word (DoneHint). A hint's button does what it points at and calls NextTutorial.
using MainMenuUI;
using UnityEngine;
using UnityEngine.Events;

namespace Example.Scenes
{
    public static class MenuTutorial
    {
        // Fills the tutorial panel built hidden under the menu; ui is the scene's UI Root.
        public static void Create(GameObject ui)
        {
            GameObject panel = Find(ui, "MenuTutorial");
            TutorialsManager tutorial = panel.GetComponent<TutorialsManager>();
            MainManager main = Find(ui, "MainManager").GetComponent<MainManager>();
            GameObject firstPage = Find(ui, "FirstPage");
            GameObject strategy = Find(ui, "StrategyPanel");
            var steps = new GameObject[9];
            var jobs = new MenuTutorialJob[steps.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i] = Build.Panel("TutorialStep" + (20 + i), panel, false);
                int shown = i;
                jobs[i] = new MenuTutorialJob { onStart = new UnityEvent() };
                jobs[i].onStart.AddListener(() =>
                {
                    for (int j = 0; j < steps.Length; j++)
                    {
                        NGUITools.SetActive(steps[j], j == shown);
                    }
                });
            }
            Build.Button("ChestHint", steps[1], tutorial.OpenChest);
            Build.Button("StrategyHint", steps[3], () =>
            {
                main.NextPage(strategy, firstPage);
                tutorial.NextTutorial();
            });
            Build.Button("SaveHint", steps[6], () =>
            {
                strategy.GetComponent<StrategyManager>().Save();
                tutorial.NextTutorial();
            });
            Build.Button("CloseHint", steps[7], () =>
            {
                main.CloseAllPage();
                tutorial.NextTutorial();
            });
            Build.Button("DoneHint", steps[8], tutorial.NextTutorial);
            Build.Set(tutorial, "_tutorialJobs", jobs);
            Build.Set(tutorial, "_startegyHandAnimator", Build.Obj("DragHand", panel, typeof(Animator)).GetComponent<Animator>());
            Build.Set(tutorial, "_chestObject", Find(ui, "Chest1").GetComponent<ChestObject>());
        }

        private static GameObject Find(GameObject root, string name)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == name)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
