// The dialog box every scene holds (DialogBox, found by its tag): its panels start hidden; the buttons the
// code does not bind itself call what the scene wired (close, download).
using UnityEngine;

namespace Example.Scenes
{
    public static class DialogBoxObjects
    {
        public static DialogBox Create(GameObject parent)
        {
            GameObject box = Build.Obj("DialogBox", parent);
            // Scenes find the box by this tag rather than by a reference, so the tag must stay as
            // it is.
            box.tag = "DialogBox";
            DialogBox dialog = box.AddComponent<DialogBox>();
            // The Dialog panel starts hidden; OkPanel and YesNoPanel sit under it, so they show
            // only while it shows.
            GameObject all = Build.Panel("Dialog", box, false);
            GameObject ok = Build.Obj("OkPanel", all);
            GameObject yes = Build.Obj("YesNoPanel", all);
            GameObject error = Build.Panel("ErrorDialog", box, false);
            GameObject update = Build.Panel("UpdateDialog", box, false);
            GameObject serverDown = Build.Panel("ServerDownDialog", box, false);
            GameObject info = Build.Panel("InfoDialog", box, false);
            Build.Set(dialog, "allGo", all);
            Build.Set(dialog, "descriptionLabel", Build.Label("Message", all));
            Build.Set(dialog, "okPanelGo", ok);
            Build.Set(dialog, "okButton", Build.Button("OkButton", ok));
            Build.Set(dialog, "yesPanelGo", yes);
            Build.Set(dialog, "yesButton", Build.Button("YesButton", yes));
            Build.Set(dialog, "noButton", Build.Button("NoButton", yes));
            Build.Set(dialog, "laodingGo", Build.Panel("Loading", box, false, typeof(Loading)));
            Build.Set(dialog, "errorPanelGo", error);
            Build.Set(dialog, "errorLabel", Build.Label("Message", error));
            // This OK button is held by no field of DialogBox: it only hides the error panel.
            Build.Button("OkButton", error, () => NGUITools.SetActive(error, false));
            Build.Set(dialog, "wifiGo", Build.Panel("WifiDialog", box, false));
            Build.Set(dialog, "updateGo", update);
            // The update panel's download button calls the dialog's Donwload directly.
            Build.Button("DownloadButton", update, dialog.Donwload);
            Build.Set(dialog, "_serverDownGo", serverDown);
            Build.Set(dialog, "_serverDownLabel", Build.Label("Message", serverDown));
            Build.Set(dialog, "_infoPanelGo", info);
            Build.Set(dialog, "_infoLabel", Build.Label("Message", info));
            Build.Button("OkButton", info, () => NGUITools.SetActive(info, false));

            // Unlike the panels above, the achievement dialog is built active; its two animators
            // live on child objects of their own.
            GameObject achievement = Build.Obj("AchievementDialog", box, typeof(AchievementDialog));
            AchievementDialog shows = achievement.GetComponent<AchievementDialog>();
            Build.Set(dialog, "_achievementDialog", shows);
            Build.Set(shows, "_label", Build.Label("Message", achievement));
            Build.Set(shows, "_labelAnimator", Build.Obj("TextAnimator", achievement, typeof(Animator)).GetComponent<Animator>());
            Build.Set(shows, "_spriteAnimator", Build.Obj("SpriteAnimator", achievement, typeof(Animator)).GetComponent<Animator>());
            return dialog;
        }
    }
}
