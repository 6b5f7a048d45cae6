/*
 * Switches between panels that line up with the tabs by index. Selecting a tab deselects every
 * tab, hides every panel, then selects that tab and shows the panel at the same index.
 */
using UnityEngine;

public class TabManager : MonoBehaviour {
    [SerializeField]
    private GameObject[] _panels;

    [SerializeField]
    private TabObject[] _tabs;

    void Start () {
	    
	}

    public void DeselectAll() {
        foreach (TabObject t in _tabs) {
            t.Deselect();
        }

        foreach (GameObject go in _panels) {
            NGUITools.SetActive(go, false);
        }
    }

    public void SelectTab(TabObject tab) {
        DeselectAll();
        tab.Select();
        NGUITools.SetActive(_panels[TabIndex(tab)], true);
    }

    /// <summary>
    /// Returns the tab's position in _tabs. A tab that is not in the array falls back to index 0,
    /// so the first panel is shown.
    /// </summary>
    private int TabIndex(TabObject tab) {
        for (int i = 0; i < _tabs.Length; i++) {
            if (_tabs[i] == tab)
                return i;
        }

        return 0;
    }

    public void SelectIndex(int index) {
        DeselectAll();
        _tabs[index].Select();
        NGUITools.SetActive(_panels[index], true);
    }
}
