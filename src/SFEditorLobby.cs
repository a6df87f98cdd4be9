using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The list of the player's levels (the .goo files); opens one in the editor, or starts
// a new one with a fresh id.
public class SFEditorLobby : MonoBehaviour
{
    public SFGooEditor GooEditor;
    public SFLevelPropertiesDialog PropertiesDialog;
    public Text SelectedLevelText;
    public List<SFEditorLevelInfo> Levels = new List<SFEditorLevelInfo>();
    public SFEditorLevelInfo SelectedLevel;

    void Start()
    {
        UpdateLocalLevelList(true);
    }

    public void UpdateLocalLevelList(bool selectFirst)
    {
        Levels.Clear();
        foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.goo"))
        {
            if (Path.GetFileName(file) == "play.goo") continue;
            SFEditorLevelInfo info = new SFEditorLevelInfo();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                info.Deserialize(reader);
            }
            Levels.Add(info);
        }
        if (selectFirst) Select(Levels.Count > 0 ? Levels[0] : null);
    }

    public void SetSelectedLevelById(string id)
    {
        Select(Levels.Find(l => l.Id == id));
    }

    void Select(SFEditorLevelInfo info)
    {
        SelectedLevel = info;
        if (SelectedLevelText != null) SelectedLevelText.text = info == null ? string.Empty : info.Name;
    }

    public void OnNewLevelButtonClicked()
    {
        OpenEditor(new SFEditorLevelInfo { Id = Guid.NewGuid().ToString("N"), Uninitialized = true });
        GooEditor.OnNew();
        GooEditor.OnEditPropertiesButtonClicked();
    }

    public void OnEditLevelButtonClicked()
    {
        if (SelectedLevel == null) return;
        OpenEditor(SelectedLevel);
        GooEditor.OnLoad();
    }

    void OpenEditor(SFEditorLevelInfo info)
    {
        // The editor runs paused (its Start pauses it too, but only after OnLoad has added its timers).
        Time.timeScale = 0;
        GooEditor.EditorLevelInfo = info;
        GooEditor.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
