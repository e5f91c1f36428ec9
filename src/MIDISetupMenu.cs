/*
 * Runs a player's MIDI drum setup screen, which moves between four modes: a main menu, a list of
 * pad sections, the mappings for one section, and an edit view for one mapping. Shared input
 * handlers send each press to the current mode's logic. While a note is being detected or velocity
 * is being tested, Update skips the base menu and polls MIDIInputManager.TakeLatestHit each frame.
 * Mapping edits are kept in ConnectedMappings and written back through SetNoteMappings, either
 * when a new note is detected or when the section screen is left. Main-menu edits go straight into
 * the player's profile GameSettings, and Settings.Commit runs on exit.
 */
using StrikeCore;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MIDISetupMenu : BaseMenu
{
    private const string InputDeviceStr = "Input Device";
    private const string MappingsStr = "Mappings";
    private const string QuickSetupStr = "Quick Setup";
    private const string DynamicsThresholdStr = "Dynamics Threshold";
    private const string TestVelocityStr = "Test Velocity";

    /// <summary>
    /// Profile setting being edited on the main menu, either midiDevice or dynamicsThreshold.
    /// FinishEditingOption compares it by reference to decide whether to reassign the device.
    /// </summary>
    GameSetting ConnectedSetting;

    /// <summary>
    /// Set by the first Quick Setup press, which only shows a warning. A second press starts the
    /// setup, and Back cancels it.
    /// </summary>
    bool QuickSetupWarning;
    /// <summary>
    /// True while Quick Setup walks through QuickSetupPads. Detected notes then go to
    /// QuickSetupPads[currentSectionIndex] instead of selectedSection.
    /// </summary>
    bool promptMappings;
    /// <summary>
    /// Together with isMainMenu, these flags choose the screen that the shared handlers act on.
    /// Each Show method sets one flag and clears the other three.
    /// </summary>
    bool isMappingsMenu;
    bool isSectionMenu;
    bool isMappingEditMenu;
    bool isDetectingNote;

    /// <summary>
    /// Working list of mappings for selectedSection. Edits made in the edit menu stay here until
    /// the section screen is left.
    /// </summary>
    List<MIDIInputManager.NoteMapping> ConnectedMappings;
    /// <summary>
    /// Index into ConnectedMappings of the mapping shown in the edit menu.
    /// </summary>
    int ConnectedMenuSelect;
    bool isEditingDynamics;

    /// <summary>
    /// Pending velocity value, kept between 1 and 127 by UpdateDynamicsDisplay.
    /// </summary>
    byte HighlightedDynamics;
    /// <summary>
    /// Position in QuickSetupPads. The first prompt uses QuickSetupSections[0], which is the same
    /// pad name.
    /// </summary>
    int currentSectionIndex;

    bool showingTestVelocity;
    byte lastTestVelocity;
    /// <summary>
    /// Whole seconds still shown in the test-velocity countdown. It starts at 10, matching
    /// note_wait_timer.
    /// </summary>
    int testCountdown;
    bool isEditingOverHit;

    /// <summary>
    /// Pending over-hit threshold in seconds, limited to 0 to 0.05 and shown in milliseconds.
    /// </summary>
    float ThresholdOffset;

    [SerializeField]
    Transform NoteDetectionPanel;
    [SerializeField]
    TextMeshProUGUI NoteDetectionInstructions;
    [SerializeField]
    TextMeshProUGUI DetectedNoteDisplay;

    string InstructionsString;
    /// <summary>
    /// Seconds left in the current detection or test window. Each new note resets it to 5, and the
    /// test window starts at 10.
    /// </summary>
    float note_wait_timer;

    /// <summary>
    /// Previous distinct note. A mapping is made only when the same note arrives twice in a row.
    /// </summary>
    MIDIInputManager.NoteHit LastReceivedNoteData;

    [SerializeField]
    PlayerProfileMenu profileMenu;

    /// <summary>
    /// Sends the confirm press to the current mode. HandleMenuSelection uses the same dispatch.
    /// </summary>
    public override void ActivateSelectedItem()
    {
        if (isMainMenu)
        {
            SelectMainMenuItem();
            return;
        }
        if (isMappingsMenu)
        {
            SelectSection();
            return;
        }
        if (isSectionMenu)
        {
            SelectSectionMapping();
            return;
        }
        if (isMappingEditMenu)
        {
            SelectMappingEditItem();
            return;
        }
    }

    /// <summary>
    /// Back press: first ends any value being edited, then steps up one screen level.
    /// </summary>
    public override void OnResumeSelected()
    {
        if (editingOption != null)
        {
            FinishEditingOption();
            return;
        }
        if (isMainMenu)
        {
            // Back during the Quick Setup warning hides the panel and stays on the main menu.
            if (QuickSetupWarning)
            {
                PromptMapping(null, false);
                QuickSetupWarning = false;
                return;
            }
            GoBackToProfileMenu();
            return;
        }
        if (isMappingsMenu)
        {
            ShowMainMenu();
            return;
        }
        if (isSectionMenu)
        {
            // Leaving the section screen is the point where edits to velocity, over-hit threshold
            // and removals are saved.
            MIDIInputManager.Instance.SetNoteMappings(player, selectedSection, ConnectedMappings);
            selectedSection = null;
            ConnectedMappings = null;
            ShowMappingsSettings();
            return;
        }
        if (isMappingEditMenu)
        {
            if (isEditingDynamics)
            {
                CommitVelocityThreshold();
                return;
            }
            if (isEditingOverHit)
            {
                CommitOverHitThreshold();
                return;
            }
            // Passes true so the in-memory list, with its edits, is shown instead of being
            // reloaded.
            ShowSectionMappings(true);
            return;
        }
    }

    /// <summary>
    /// Disables this menu and re-enables the profile menu, then commits the settings changed here.
    /// </summary>
    void GoBackToProfileMenu()
    {
        enabled = false;
        profileMenu.enabled = true;
        StrikeCore.Settings.Commit(false);
    }

    /// <summary>
    /// Moves Quick Setup to the next pad. After the last of the eight pads, it clears
    /// promptMappings so detection results go back to selectedSection.
    /// </summary>
    void PromptRebindSection()
    {
        currentSectionIndex++;
        if (currentSectionIndex < QuickSetupPads.Length)
        {
            PromptMapping(QuickSetupPads[currentSectionIndex], true);
        }
        else
        {
            promptMappings = false;
        }
    }

    /// <summary>
    /// Binds the menu to a player and rebuilds the main menu before running the base enable logic.
    /// </summary>
    public void ShowMainMenuForPlayer(CHPlayer newPlayer)
    {
        OverrideCheckPlayerIsViable(newPlayer);
        ShowMainMenu();
        base.OnEnable();
    }

    /// <summary>
    /// With keepMappings false, reloads the section's mappings from the manager. With true, it
    /// reuses ConnectedMappings.
    /// </summary>
    void ShowSectionMappings(bool keepMappings)
    {
        if (!keepMappings)
        {
            ConnectedMappings = MIDIInputManager.Instance.GetNoteMappings(player, selectedSection);
        }
        if (ConnectedMappings != null)
        {
            // One row per mapping plus a final "Add New Mapping" row. For example, two mappings
            // give ["Pad 36", "Pad 38", "Add New Mapping"].
            string[] mappings = new string[ConnectedMappings.Count + 1];
            for (int i = 0; i < ConnectedMappings.Count; i++)
            {
                mappings[i] = $"{Localization.Instance.TranslateText("Pad")} {ConnectedMappings[i].NoteNumber.ToString()}";
            }
            mappings[mappings.Length - 1] = "Add New Mapping";
            menuStrings = mappings;
        }
        else
        {
            menuStrings = new string[] { "Add New Mapping" };
        }
        UpdateTextComponents();
        SetSelection(0, true);
        isSectionMenu = true;
        isMainMenu = false;
        isMappingEditMenu = false;
        isMappingsMenu = false;
    }

    void CommitVelocityThreshold()
    {
        isEditingDynamics = false;
        // Writes only to the working list. The manager receives it when the section screen is
        // left.
        ConnectedMappings[ConnectedMenuSelect].Velocity = HighlightedDynamics;
        ShowMappingEditMenu(false);
    }

    void ShowDetectedNote(byte noteNumber)
    {
        DetectedNoteDisplay.text = Localization.Instance.TranslateText("Detected MIDI Note") + ": " + noteNumber.ToString();
    }

    void CommitOverHitThreshold()
    {
        isEditingOverHit = false;
        ConnectedMappings[ConnectedMenuSelect].OverHitThreshold = ThresholdOffset;
        ShowMappingEditMenu(false);
    }

    /// <summary>
    /// The Mappings, Quick Setup, Dynamics Threshold and Test Velocity entries each get their own
    /// branch. Any other entry starts a value edit.
    /// </summary>
    void SelectMainMenuItem()
    {
        if (editingOption == null)
        {
            if (lastSelectedText == MappingsStr)
            {
                ShowMappingsSettings();
                return;
            }
            if (lastSelectedText == QuickSetupStr)
            {
                if (!QuickSetupWarning)
                {
                    QuickSetupWarning = true;
                    NoteDetectionPanel.gameObject.SetActive(true);
                    NoteDetectionInstructions.text = Localization.Instance.TranslateText("This will reset your MIDI mappings.");
                    DetectedNoteDisplay.text = Localization.Instance.TranslateText("Press <color=\"green\">Green</color> to continue.") + " " + Localization.Instance.TranslateText("Press <color=\"red\">Red</color> to go back.");
                    return;
                }
                // Second confirm: starts the prompt for the first pad and clears the Start and
                // Select mappings, which Quick Setup does not prompt for.
                currentSectionIndex = 0;
                promptMappings = true;
                QuickSetupWarning = false;
                PromptMapping(QuickSetupSections[currentSectionIndex], true);
                MIDIInputManager.Instance.SetNoteMappings(player, "Start", null);
                MIDIInputManager.Instance.SetNoteMappings(player, "Select", null);
                return;
            }
            if (lastSelectedText == DynamicsThresholdStr)
            {
                if (!isEditingDynamics)
                {
                    isEditingDynamics = true;
                    // Starts from the profile's current threshold. Later increments change both
                    // the displayed byte and the setting itself.
                    HighlightedDynamics = (byte)player.playerProfile.dynamicsThreshold.CurrentValue;
                    editingOption = DynamicsThresholdStr;
                    ConnectedSetting = player.playerProfile.dynamicsThreshold;
                    UpdateDynamicsDisplay(0);
                    return;
                }
                FinishEditingOption();
                return;
            }
            if (lastSelectedText == TestVelocityStr)
            {
                showingTestVelocity = true;
                ShowTestVelocity();
                return;
            }
            BeginEditingOption();
            return;
        }
        FinishEditingOption();
    }

    void RemoveSelectedMapping()
    {
        // Removes from the working list only. The change is saved when the section screen is left.
        ConnectedMappings.RemoveAt(ConnectedMenuSelect);
        CancelPressed();
    }

    /// <summary>
    /// Applies offset, then reverts if the result leaves the range 1 to 127. Byte arithmetic wraps,
    /// so 127 + 1 gives 128 and reverts, and 1 + (byte)-1 wraps to 0 and reverts.
    /// </summary>
    void UpdateDynamicsDisplay(int offset = 0)
    {
        // The noparse tag stops TextMeshPro from reading "<64>" as a rich-text tag, so the angle
        // brackets show as arrows around the value.
        string updatedText = "<noparse><";
        byte MenuSelect = HighlightedDynamics;
        HighlightedDynamics += (byte)offset;
        if (HighlightedDynamics > 127 || HighlightedDynamics < 1)
        {
            HighlightedDynamics = MenuSelect;
        }
        updatedText += HighlightedDynamics.ToString();
        textObjects[selectedIndex].text = updatedText + "></noparse>";
    }

    void SelectSectionMapping()
    {
        // The last row is "Add New Mapping" and starts detection. Any other row opens that mapping
        // for editing.
        if (selectedIndex != menuStrings.Length - 1)
        {
            ConnectedMenuSelect = selectedIndex;
            ShowMappingEditMenu(true);
            return;
        }
        PromptMapping(selectedSection, true);
    }

    /// <summary>
    /// Rows are note number, velocity, over-hit threshold in milliseconds, and remove.
    /// SelectMappingEditItem acts on indexes 1 to 3.
    /// </summary>
    void ShowMappingEditMenu(bool rebindingSection = true)
    {
        if (ConnectedMappings != null)
        {
            menuStrings = new string[]{$"{Localization.Instance.TranslateText("Note Number: ")}{ConnectedMappings[ConnectedMenuSelect].NoteNumber.ToString()}", $"{Localization.Instance.TranslateText("Velocity Threshold")}: {ConnectedMappings[ConnectedMenuSelect].Velocity.ToString()}", $"{Localization.Instance.TranslateText("OverHit Threshold")}: {(ConnectedMappings[ConnectedMenuSelect].OverHitThreshold * 1000).ToString()} ms","Remove Mapping"};
        }
        UpdateTextComponents();
        // After a commit, the cursor stays where it is and only the text is refreshed.
        if (rebindingSection)
        {
            SetSelection(0, true);
        }
        else
        {
            RefreshText();
        }
        isMappingEditMenu = true;
        isSectionMenu = false;
        isMainMenu = false;
        isMappingsMenu = false;
    }

    /// <summary>
    /// With rebindingSection true, opens the detection panel and a 5-second window for Section.
    /// With false, it closes the panel and ends detection.
    /// </summary>
    void PromptMapping(string Section, bool rebindingSection)
    {
        NoteDetectionPanel.gameObject.SetActive(rebindingSection);
        isDetectingNote = rebindingSection;
        // The player is deactivated while a prompt is open and reactivated when it closes. Hits
        // are read here through TakeLatestHit.
        MIDIInputManager.Instance.SetPlayerActive(player, !rebindingSection);
        if (rebindingSection)
        {
            InstructionsString = $"{Localization.Instance.TranslateText("Hit the pad you want to assign to {} twice.")}";
            // Puts the pad name into the translated instruction where the "{}" placeholder
            // appears.
            InstructionsString = InstructionsString.Replace("{}", Section);
            NoteDetectionInstructions.text = InstructionsString;
            DetectedNoteDisplay.text = "";
            LastReceivedNoteData = new MIDIInputManager.NoteHit();
            note_wait_timer = 5f;
        }
    }

    void ShowMainMenu()
    {
        // A midiDevice value of -1 means no device, so only Input Device is offered.
        if ((int)player.playerProfile.midiDevice != -1)
        {
            menuStrings = new string[] { InputDeviceStr, QuickSetupStr, MappingsStr, DynamicsThresholdStr, TestVelocityStr };
        }
        else
        {
            menuStrings = new string[] { InputDeviceStr };
        }
        UpdateTextComponents();
        isMainMenu = true;
        isMappingsMenu = false;
        isMappingEditMenu = false;
        isSectionMenu = false;
        SetSelection(0, true);
    }

    /// <summary>
    /// The Mappings screen lists all ten sections, while Quick Setup prompts only for the eight
    /// pads in QuickSetupPads.
    /// </summary>
    string[] QuickSetupSections = {"Red Pad", "Yellow Pad", "Blue Pad", "Green Pad", "Kick Pad", "Yellow Cymbal", "Blue Cymbal", "Green Cymbal", "Start", "Select"};
    string[] QuickSetupPads = { "Red Pad", "Yellow Pad", "Blue Pad", "Green Pad", "Kick Pad", "Yellow Cymbal", "Blue Cymbal", "Green Cymbal" };

    bool isMainMenu = true;
    string selectedSection = "";

    /// <summary>
    /// On the main menu while a value is being edited, a press changes the live setting. In the
    /// edit menu it changes only the pending value.
    /// </summary>
    public override void OnIncrementPressed()
    {
        if (isMainMenu)
        {
            if (editingOption == null)
            {
                base.OnIncrementPressed();
                return;
            }
            if (isEditingDynamics)
            {
                // Updates the displayed byte and the profile setting together, so the setting
                // already holds the value when editing ends.
                UpdateDynamicsDisplay(1);
                ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).Increment();
                return;
            }
            ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).Increment();
            UpdateDeviceDisplay();
            return;
        }
        if (isMappingsMenu)
        {
            base.OnIncrementPressed();
            return;
        }
        if (isSectionMenu)
        {
            base.OnIncrementPressed();
            return;
        }
        if (isMappingEditMenu)
        {
            if (isEditingDynamics)
            {
                UpdateDynamicsDisplay(1);
                return;
            }
            if (isEditingOverHit)
            {
                // Each step is 5 ms.
                UpdateOverHitDisplay(0.005f);
                return;
            }
            base.OnIncrementPressed();
            return;
        }
    }

    void UpdateOverHitDisplay(float movementSpeed)
    {
        string updatedText = "<noparse><";
        float ThresholdBuffer = ThresholdOffset;
        ThresholdOffset += movementSpeed;
        // For example, 0.05 + 0.005 goes above 0.05, so the value returns to 0.05. Likewise, 0 -
        // 0.005 returns to 0.
        if (ThresholdOffset > 0.05f || ThresholdOffset < 0f)
        {
            ThresholdOffset = ThresholdBuffer;
        }
        updatedText += Mathf.RoundToInt(ThresholdOffset * 1000).ToString();
        textObjects[selectedIndex].text = updatedText + "></noparse>";
    }

    void ShowMappingsSettings()
    {
        menuStrings = QuickSetupSections;
        UpdateTextComponents();
        isMainMenu = false;
        isMappingsMenu = true;
        isSectionMenu = false;
        isMappingEditMenu = false;
        SetSelection(0, true);
    }

    /// <summary>
    /// Starts a 10-second window that shows the latest hit velocity. TickNoteDetection ends it and
    /// returns to the main menu.
    /// </summary>
    void ShowTestVelocity()
    {
        menuStrings = new string[]{Localization.Instance.TranslateText("Hit any pad"),  Localization.Instance.TranslateText("Velocity") + ": ", "(10)"};
        UpdateTextComponents();
        RefreshText();
        showingTestVelocity = true;
        note_wait_timer = 10f;
        lastTestVelocity = 0;

        testCountdown = 10;
        MIDIInputManager.Instance.SetPlayerActive(player, false);
    }

    /// <summary>
    /// For Input Device, limits the setting to the detected device indexes. With no devices the
    /// maximum is -1, which allows only "None".
    /// </summary>
    void BeginEditingOption()
    {
        if (lastSelectedText == InputDeviceStr)
        {
            ConnectedSetting = player.playerProfile.midiDevice;
            int count = MIDIInputManager.Instance.GetMidiDeviceCount();
            if (count == 0)
            {
                ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).MaxValue = -1;
            }
            else
            {
                ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).MaxValue = count - 1;
            }
        }
        editingOption = lastSelectedText;
        UpdateDeviceDisplay();
    }

    /// <summary>
    /// While detecting or testing, base.Update is skipped and only TickNoteDetection runs.
    /// </summary>
    protected override void Update()
    {
        if (isDetectingNote || showingTestVelocity)
        {
            TickNoteDetection();
            return;
        }
        base.Update();
    }

    void SelectMappingEditItem()
    {
        // Index 0, the note number, has no branch and does nothing.
        if (selectedIndex == 1)
        {
            if (!isEditingDynamics)
            {
                isEditingDynamics = true;
                HighlightedDynamics = ConnectedMappings[ConnectedMenuSelect].Velocity;
                UpdateDynamicsDisplay(0);
                return;
            }
            CommitVelocityThreshold();
            return;
        }
        if (selectedIndex == 2)
        {
            if (!isEditingOverHit)
            {
                isEditingOverHit = true;
                ThresholdOffset = ConnectedMappings[ConnectedMenuSelect].OverHitThreshold;
                UpdateOverHitDisplay(0f);
                return;
            }
            CommitOverHitThreshold();
            return;
        }
        if (selectedIndex == 3)
        {
            RemoveSelectedMapping();
        }
    }

    /// <summary>
    /// Runs once per frame during detection or testing. Each hit is handled before the timer counts
    /// down. When the timer expires, testing returns to the main menu and detection closes its
    /// prompt.
    /// </summary>
    void TickNoteDetection()
    {
        if (note_wait_timer > 0f)
        {
            MIDIInputManager.NoteHit hit = MIDIInputManager.Instance.TakeLatestHit(player);
            // A velocity of 0 is treated as no hit this frame.
            if (hit.Velocity != 0)
            {
                if (showingTestVelocity)
                {
                    byte velocity = hit.Velocity;
                    if (velocity != lastTestVelocity)
                    {
                        menuStrings[1] = Localization.Instance.TranslateText("Velocity") + ": " + velocity.ToString();
                        lastTestVelocity = velocity;
                        RefreshText();
                    }
                }
                else if (LastReceivedNoteData.NoteNumber != hit.NoteNumber)
                {
                    // A new note restarts the 5-second window, so the confirming second hit must
                    // come within 5 seconds of it.
                    LastReceivedNoteData = hit;
                    note_wait_timer = 5f;
                    ShowDetectedNote(hit.NoteNumber);
                }
                else
                {
                    // The same note a second time confirms the mapping. The prompt closes and the
                    // player is reactivated first.
                    PromptMapping(null, false);
                    // Quick Setup starts each pad with a fresh list, which replaces that pad's old
                    // mappings.
                    if (promptMappings || ConnectedMappings == null)
                    {
                        ConnectedMappings = new List<MIDIInputManager.NoteMapping>();
                    }
                    // New mappings start with a velocity threshold of 10.
                    MIDIInputManager.NoteMapping NewMapping = new MIDIInputManager.NoteMapping
                    {
                        NoteNumber = hit.NoteNumber,
                        Velocity = 10
                    };
                    ConnectedMappings.Add(NewMapping);
                    // Detected mappings are saved right away, unlike edits made in the edit menu.
                    MIDIInputManager.Instance.SetNoteMappings(player, promptMappings ? QuickSetupPads[currentSectionIndex] : selectedSection, ConnectedMappings);
                    if (promptMappings)
                    {
                        PromptRebindSection();
                    }
                    else
                    {
                        // Outside Quick Setup, this opens the edit menu on the mapping just added,
                        // which is the last entry in the list.
                        ShowSectionMappings(true);
                        ConnectedMenuSelect = ConnectedMappings.Count - 1;
                        ShowMappingEditMenu(true);
                    }
                }
            }
            note_wait_timer -= Time.deltaTime;
            if (showingTestVelocity)
            {
                // The countdown drops one step per elapsed second. For example, once the timer
                // falls to 9.0, 9.0 <= 10 - 1, so "(9)" is shown.
                if (note_wait_timer <= testCountdown - 1)
                {
                    testCountdown--;
                    menuStrings[2] = "(" + testCountdown.ToString() + ")";
                    RefreshText();
                }
                return;
            }
            // The remaining time is truncated to whole seconds. For example, 3.7 shows as (3).
            NoteDetectionInstructions.text = InstructionsString + " (" + ((int)note_wait_timer).ToString() + ")";
            return;
        }
        if (showingTestVelocity)
        {
            showingTestVelocity = false;
            ShowMainMenu();
            MIDIInputManager.Instance.SetPlayerActive(player, true);
            return;
        }
        // If the window runs out with no confirmed note, the prompt closes. In Quick Setup, the
        // pad's mappings are cleared and the next pad is prompted.
        PromptMapping(null, false);
        if (promptMappings)
        {
            MIDIInputManager.Instance.SetNoteMappings(player, QuickSetupPads[currentSectionIndex], null);
            PromptRebindSection();
        }
    }

    /// <summary>
    /// Shows the selected device between angle brackets. It rebuilds the main menu so the entries
    /// match whether a usable device is now selected.
    /// </summary>
    void UpdateDeviceDisplay()
    {
        string updatedText = "<";
        if (editingOption == InputDeviceStr)
        {
            if (((StrikeCore.NumericGameSetting<int>)ConnectedSetting).CurrentValue == -1)
            {
                updatedText += Localization.Instance.TranslateText("None");
                // Input Device is the first main-menu entry, so the text written below still lands
                // on its row after ShowMainMenu resets the selection to 0.
                ShowMainMenu();
            }
            else
            {
                string DeviceStatus = MIDIInputManager.Instance.GetDeviceStatus(player, player.playerProfile.midiDevice.CurrentValue);
                updatedText += DeviceStatus;
                // The full menu is rebuilt unless the status contains the manager's in-use
                // message.
                if (!DeviceStatus.Contains(MIDIInputManager.Instance.GetDeviceInUseMessage()))
                {
                    ShowMainMenu();
                }
            }
        }
        textObjects[selectedIndex].text = updatedText + ">";
    }

    /// <summary>
    /// Restores the plain labels and applies a device choice to the manager. It clears all
    /// main-menu edit state.
    /// </summary>
    void FinishEditingOption()
    {
        RefreshText();
        if (player.playerProfile.midiDevice == ConnectedSetting)
        {
            MIDIInputManager.Instance.AssignDevice(player, ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).CurrentValue);
        }
        ConnectedSetting = null;
        editingOption = null;
        isEditingDynamics = false;
    }

    void SelectSection()
    {
        selectedSection = lastSelectedText;
        ShowSectionMappings(false);
    }

    /// <summary>
    /// Mirrors OnIncrementPressed with negative steps.
    /// </summary>
    public override void OnDecrementValue()
    {
        if (isMainMenu)
        {
            if (editingOption == null)
            {
                base.OnDecrementValue();
                return;
            }
            if (isEditingDynamics)
            {
                UpdateDynamicsDisplay(-1);
                ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).Decrement();
                return;
            }
            ((StrikeCore.NumericGameSetting<int>)ConnectedSetting).Decrement();
            UpdateDeviceDisplay();
            return;
        }
        if (isMappingsMenu)
        {
            base.OnDecrementValue();
            return;
        }
        if (isSectionMenu)
        {
            base.OnDecrementValue();
            return;
        }
        if (isMappingEditMenu)
        {
            if (isEditingDynamics)
            {
                UpdateDynamicsDisplay(-1);
                return;
            }
            if (isEditingOverHit)
            {
                UpdateOverHitDisplay(-0.005f);
                return;
            }
            base.OnDecrementValue();
            return;
        }
    }

    /// <summary>
    /// Uses the same dispatch as ActivateSelectedItem.
    /// </summary>
    public override void HandleMenuSelection()
    {
        if (isMainMenu)
        {
            SelectMainMenuItem();
            return;
        }
        if (isMappingsMenu)
        {
            SelectSection();
            return;
        }
        if (isSectionMenu)
        {
            SelectSectionMapping();
            return;
        }
        if (isMappingEditMenu)
        {
            SelectMappingEditItem();
            return;
        }
    }
}
