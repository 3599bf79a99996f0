/*
 * Each time it is enabled, fills the attached dropdown with the localization languages and selects
 * the current one; picking an entry switches language and refreshes every item counter.
 */
using System.Linq;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Dropdown))]
public class LanguagesDropdownMenu : MonoBehaviour {
    TMP_Dropdown menu;

    void Awake() {
        
    }

    private void OnEnable() {
        menu = GetComponent<TMP_Dropdown>();
        menu.options = LocalizationAssistant.main.languages.Select(x => new TMP_Dropdown.OptionData(x.ToString())).ToList();
        // IndexOf gives -1 when the current language is not in the list.
        menu.value = LocalizationAssistant.main.languages.IndexOf(LocalizationAssistant.main.current_language);
        menu.onValueChanged.AddListener(OnValueChanged);
    }

    void OnDisable() {
        // Clearing on disable keeps the next OnEnable from adding a second listener, but it also
        // drops any other listeners on the dropdown.
        menu.onValueChanged.RemoveAllListeners();
    }

    void OnValueChanged(int value) {
        LocalizationAssistant.main.LearnLanguage(LocalizationAssistant.main.languages[value]);
        ItemCounter.RefreshAll();
    }
}
