using System;
using System.Linq;
using System.Collections.Generic;

using Soomla;
using UnityEngine;

/// <summary>
/// This singleton must be attached to the first screen of the game.
/// </summary>
public class SFInputManager : SFSingleton<SFInputManager>
{
    private const string _gameControlsPrefab = "GameControls";
    private const float _deadzone = 0.4f;

    private SFControllerConfiguration _currentControllerDefaultConfiguration = null;
    private Dictionary<string, SFInputDeviceProfile> _inputDevicesProfiles = new Dictionary<string, SFInputDeviceProfile>();
    private SFControllerConfiguration[] _defaultControllersConfiguration = null;
    private bool _initialized = false;
    private SFInputDevice _inputDevice = null;
    private SFInputDevice _keyboardInputDevice = null;
    private List<string> _connectedControllers = new List<string>();
    private KeyCode[] _joystickKeyCodes = null;

    private float _nextCheckTime = 0;
    private float _checkDelay = 0.5f;
    private float _lastMouseMoveTime = -1;

    private SFRunningPlatform _runningPlatform = SFRunningPlatform.Windows;

    public bool InvertUIYAxis = false;
    public SFInputManager()
    {
    }


    // Use this for initialization
    void Awake ()
    {
        Initialize();

	}

    private void Initialize()
    {
        // Check initialization
        if (_initialized)
        {
            SFDebug.Log("Already initialized");
            return;
        }
        
        _runningPlatform = SFRunningPlatform.Windows;

        if (isAndroidTv() == true)
            _runningPlatform = SFRunningPlatform.AndroidTV;

#if UNITY_IPHONE
        _runningPlatform = SFRunningPlatform.iOS;
#endif
#if UNITY_STANDALONE_OSX
        _runningPlatform = SFRunningPlatform.Mac;
#endif
        InvertUIYAxis = (PlayerPrefs.GetInt("InvertYAxis", 1) == 1);

        _joystickKeyCodes = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().Where(x => x.ToString().Contains("JoystickButton")).ToArray();
        // Load prefab and initialize dictionaries

        GameObject gamecontrolGo = Resources.Load(_gameControlsPrefab, typeof(GameObject)) as GameObject;
        if (gamecontrolGo == null)
        {
            SFDebug.LogError("Game Controls prefab : GameControls could not be found");

            _initialized = true;
            return;
        }

        SFControllersConfigurationManager configurationManager = gamecontrolGo.GetComponent<SFControllersConfigurationManager>();
        if (configurationManager == null)
        {
            SFDebug.LogError("Game Controls prefab : GameControls contains no control configuration manager.");

            _initialized = true;
            return;
        }

        _defaultControllersConfiguration = configurationManager.Controllers;
        if (_defaultControllersConfiguration == null || _defaultControllersConfiguration.Length == 0)
        {
            SFDebug.LogError("Game Controls prefab : GameControls does not contain any controller configuration.");

            _initialized = true;
            return;
        }

        // Loop through profiles, store platform specific into _inputDevicesProfiles
        foreach (SFControllerConfiguration controllerConfiguration in _defaultControllersConfiguration)
        {
            // Check for default controllers ( not profiles selected by the user ). If the configuration is not enabled, skip it
            if (controllerConfiguration.Enabled == false)
            {
                SFDebug.Log("Input device : " + controllerConfiguration.ControllerType + " is not enabled.");
                continue;
            }

            // Check if configuration is valid for this platform, otherwise skip it
            bool isCompatible = controllerConfiguration.PlatformCompatibility.Contains(_runningPlatform);
            if (isCompatible == false)
            {
                SFDebug.Log("Input device : " + controllerConfiguration.ControllerType + " is not configured for platform : " + _runningPlatform);
                continue;
            }

            SFControlConfigurationItem[] controllerConfigurationItems = controllerConfiguration.ControlItems;
            if (controllerConfigurationItems == null || controllerConfigurationItems.Length == 0)
            {
                SFDebug.LogError("Input device : " + controllerConfiguration.ControllerType + " does not have any controls configured. SHOULD NOT HAPPEN.");
                continue;
            }

            // At that point the game has a valid configuration for that platform. Create a profile out of it.
            SFInputDeviceProfile inputDeviceProfile = CreateInputDeviceProfile(controllerConfiguration);
            if (inputDeviceProfile == null)
                continue;

            _inputDevicesProfiles[inputDeviceProfile.OSJoystickName] = inputDeviceProfile;

            // See if any pesistence for that profile
            LoadInputDeviceProfilePersistence(inputDeviceProfile);
        }

        _initialized = true;

        switch (_runningPlatform)
        {
            case SFRunningPlatform.Windows:
            case SFRunningPlatform.Mac:
                KeyValuePair<string, SFInputDeviceProfile> keyboardProfile = _inputDevicesProfiles.FirstOrDefault(x => x.Value.ControllerType == SFControllerType.Keyboard);

                // Configure input device
                ConfigureInputDevice(keyboardProfile.Value);
                _keyboardInputDevice = _inputDevice;

                break;
            default:
                // Configure input device
                KeyValuePair<string, SFInputDeviceProfile> controllerProfile = _inputDevicesProfiles.FirstOrDefault(x => x.Value.ControllerType == SFControllerType.None);
                ConfigureInputDevice(controllerProfile.Value);

                break;
        }
    }

    private SFInputDeviceProfile CreateInputDeviceProfile(SFControllerConfiguration controllerConfiguration)
    {
        Dictionary<SFControlGameAction, SFControlMapping> mappings = new Dictionary<SFControlGameAction, SFControlMapping>();

        // Create a device profile out of this
        foreach (SFControlConfigurationItem configurationItem in controllerConfiguration.ControlItems)
        {
            SFControlGameAction action = configurationItem.ControlActionType;
            string buttonText = configurationItem.ControlButtonText;

            mappings[action] = new SFControlMapping()
            {
                ControlActionType = action,
                KeyCodeButton = (!configurationItem.IsAxis && buttonText.Any()) ? (KeyCode)Enum.Parse(typeof(KeyCode), buttonText) : KeyCode.None,
                KeyCodeAxis = (configurationItem.IsAxis ? buttonText : null),
                IsAxis = configurationItem.IsAxis,
                IsInverted = configurationItem.IsInverted,
                NegativeAxis = configurationItem.IsNegativeAxis,
            };
        }

        SFInputDeviceProfile inputDeviceProfile = new SFInputDeviceProfile()
        {
            OSJoystickName = controllerConfiguration.OSName,
            DisplayName = controllerConfiguration.DisplayName,
            PlatformCompatibility = controllerConfiguration.PlatformCompatibility,
            GameActionMappings = mappings,
            ControllerType = controllerConfiguration.ControllerType,
            PendingConfiguration = false,
            ConfiguredForSession = true,
        };

        return inputDeviceProfile;
    }

    /// <summary>
    /// Create a new profile or update and existing profile with a new set of default mappings from the profile selected in parameter.
    /// </summary>
    /// <param name="joystickOSName"></param>
    /// <param name="controllerType"></param>
    /// <returns></returns>
    private SFInputDeviceProfile CreateInputDeviceProfile(string joystickOSName, SFControllerType controllerType)
    {
        SFControllerConfiguration controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.ControllerType == controllerType);
        Dictionary<SFControlGameAction, SFControlMapping> mappings = new Dictionary<SFControlGameAction, SFControlMapping>();

        // Create a device profile out of this
        foreach (SFControlConfigurationItem configurationItem in controllerConfiguration.ControlItems)
        {
            SFControlGameAction action = configurationItem.ControlActionType;
            string buttonText = configurationItem.ControlButtonText;

            mappings[action] = new SFControlMapping()
            {
                ControlActionType = action,
                KeyCodeButton = (!configurationItem.IsAxis && buttonText.Any()) ? (KeyCode)Enum.Parse(typeof(KeyCode), buttonText) : KeyCode.None,
                KeyCodeAxis = (configurationItem.IsAxis ? buttonText : null),
                IsAxis = configurationItem.IsAxis,
                IsInverted = configurationItem.IsInverted,
                NegativeAxis = configurationItem.IsNegativeAxis,
            };
        }

        SFInputDeviceProfile inputDeviceProfile = new SFInputDeviceProfile()
        {
            OSJoystickName = joystickOSName,
            DisplayName = joystickOSName,
            PlatformCompatibility = controllerConfiguration.PlatformCompatibility,
            GameActionMappings = mappings,
            ControllerType = controllerConfiguration.ControllerType,
            PendingConfiguration = true,
            ConfiguredForSession = false,
        };

        return inputDeviceProfile;
    }

    /// <summary>
    /// Any persisted setting for provided profile should be read by this function.
    /// </summary>
    private void LoadInputDeviceProfilePersistence(SFInputDeviceProfile inputDeviceProfile)
    {
        Dictionary<SFControlGameAction, SFControlMapping> mappings = inputDeviceProfile.GameActionMappings;
        bool mappingSaveFound = false;
        foreach (SFControlMapping controlMapping in mappings.Values)
        {
            SFControlGameAction controlActionType = controlMapping.ControlActionType;
            string mapping = KeyValueStorage.GetValue(inputDeviceProfile.OSJoystickName + ":" + controlActionType);
            if (mapping == null || mapping.Any() == false)
                continue;

            // KeyCodeButton, KeyCodeAxis, IsAxis, IsInverted
            string[] mappingValues = mapping.Split(':');
            if (mappingValues == null || mappingValues.Length < 4)
                continue;

            controlMapping.KeyCodeButton = (KeyCode)Enum.Parse(typeof(KeyCode), mappingValues[0]);
            controlMapping.KeyCodeAxis = (mappingValues[1]);
            controlMapping.IsAxis = (bool.Parse(mappingValues[2]));
            controlMapping.IsInverted = (bool.Parse(mappingValues[3]));

            if (mappingValues.Length > 4)
                controlMapping.NegativeAxis = (bool.Parse(mappingValues[4]));
            mappingSaveFound = true;
        }

        inputDeviceProfile.PendingConfiguration = (!mappingSaveFound && inputDeviceProfile.PendingConfiguration == true && inputDeviceProfile.ConfiguredForSession == false);
    }

    private void ConfigureInputDevice(SFInputDeviceProfile inputDeviceProfile)
    {
        if (_initialized == false)
            return;

        // Configure input device
        if (inputDeviceProfile == null)
            return;

        _inputDevice = new SFInputDevice(inputDeviceProfile);

        _currentControllerDefaultConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.OSName == _inputDevice.OSJoystickName);

        SFDebug.Log("Activating configuration for game controller : " + _inputDevice.OSJoystickName);

        SFControlsMenu gameControlsScreen = SFNavigationManager.Instance.GetControlsMenu();
        if (gameControlsScreen != null)
            gameControlsScreen.SetDefaults();

        SFDebug.Log("Game controller connection state changed.");
        SFEventDelegator.Broadcast(EvtEventType.SFEvt_InputControllerStateChanged);
    }
    // Update is called once per frame
    void Update ()
    {
        if (_initialized == false)
            return;

        PollForControllers();

        if (_inputDevice == null)
            return;

        SFNavigationManager navigationManager = SFNavigationManager.Instance;
        if (navigationManager == null)
            return;

        SFControlsMenu inGameControlMenu = navigationManager.GetControlsMenu();
        if (inGameControlMenu == null)
            return;

        if (inGameControlMenu.ControlAssignmentActive() == false)
            return;

        if (inGameControlMenu.ConsumingInput() == true)
            return;

        // Check for any keyboard activity in case we're using a keyboard
        foreach (KeyCode code in _joystickKeyCodes)
        {
            if (Input.GetKeyDown(code))
            {
                SFDebug.Log("Joystick button : " + code + " was pressed.");
                inGameControlMenu.ConsumeInput(code, null, false, 1);
                inGameControlMenu.AddController("Button pressed : " + code);
                return;
            }
        }

        // Check for Axis input first
        for (int axisIndex = 1; axisIndex <= 28; axisIndex++) 
        {
            string axisName = "Joystick Axis " + axisIndex;
            float axisValue = Input.GetAxis(axisName);
            if (_inputDevice.IsAxisInputValid(axisName, axisIndex, axisValue) == false)
                return;

            if (_lastInput.Axis == axisName)
            {
                if (_lastInput.Value != 0 && axisValue != 0)
                {
                    SFDebug.LogWarning("Axis : " + axisName + " still pressed, ignoring....");
                    return;
                }

                // Reset last input if axis value is 0
                _lastInput.Reset();
            }

            if (Math.Abs(axisValue) > _deadzone)
            {
                _lastInput.Axis = axisName;
                _lastInput.Value = axisValue;

                SFDebug.Log("Joystick axis : " + axisName + " value : " + axisValue);
                inGameControlMenu.ConsumeInput(KeyCode.None, axisName, true, axisValue);
                return;
            }
        }

        _lastInput.Reset();

        return;
    }

    class SFLastInput
    {
        public string Axis;
        public KeyCode ButtonCode;
        public float Value;

        public SFLastInput()
        {

        }

        public void Reset()
        {
            Axis = string.Empty;
            ButtonCode = KeyCode.None;
            Value = 0;
        }
    };

    private SFLastInput _lastInput = new SFLastInput();

    private Vector3 _lastMousePos;
	void OnGUI ()
    {
	}
    
    public bool RestoreDefaults()
    {
        if (_initialized == false)
            return false;

        // Restore default for current control scheme.
        if (_inputDevice == null)
            return false;

        SFInputDeviceProfile inputDeviceProfile = null;
        SFControllerConfiguration controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.OSName == _inputDevice.OSJoystickName);
        if (controllerConfiguration == null)
        {
            // Not found, use input default profile for platform.
            SFDebug.LogWarning("There is no default profile for joystick : " + _inputDevice.OSJoystickName);

            switch (_runningPlatform)
            {
                case SFRunningPlatform.Windows:
                case SFRunningPlatform.Android:
                case SFRunningPlatform.AndroidTV:
                    inputDeviceProfile = CreateInputDeviceProfile(_inputDevice.OSJoystickName, SFControllerType.GenericController);
                    break;

                case SFRunningPlatform.iOS:
                case SFRunningPlatform.Mac:
                    inputDeviceProfile = CreateInputDeviceProfile(_inputDevice.OSJoystickName, SFControllerType.MFIGameControllerIos);
                    break;

                default:
                    break;
            }
        }
        else
        {
            inputDeviceProfile = CreateInputDeviceProfile(controllerConfiguration);
        }

        ConfigureInputDevice(inputDeviceProfile);
        SaveInputDeviceProfile();
        return true;
    }

    public SFInputDevice GetInputDevice()
    {
        if (_initialized == false)
            return null;

        if (_inputDevice == null)
            return null;

        return _inputDevice;
    }

    public string GetInputDeviceDisplayName()
    {
        if (_initialized == false)
            return "NONE";

        if (_inputDevice == null)
            return "NONE";

        return _inputDevice.DisplayName;
    }

    public bool IsInputDeviceKeyboard()
    {
        if (_initialized == false)
            return false;

        if (_inputDevice == null)
            return false;

        return _inputDevice.ControllerType == SFControllerType.Keyboard;
    }

    public bool ShowControlsConfigurationDialog()
    {
        if (HasValidInputDevice() == false)
            return false;

        return _inputDevice.PendingConfiguration && _inputDevice.ConfiguredForSession == false;
    }

    public bool StartAutoAssignment()
    {
        if (HasValidInputDevice() == false)
            return false;

        return _inputDevice.PendingConfiguration && _inputDevice.ConfiguredForSession == false;
    }

    public bool IsStandAloneBuild()
    {
        return (_runningPlatform == SFRunningPlatform.Windows || _runningPlatform == SFRunningPlatform.Mac);
    }

    public bool HasValidInputDevice()
    {
        if (_initialized == false)
            return false;

        if (_inputDevice == null)
            return false;

        if (_inputDevice.ControllerType == SFControllerType.None)
            return false;

        return true;
    }

    public void UpdateMappings(Dictionary<SFControlGameAction, SFControlMapping> pendingUpdates)
    {
        if (_initialized == false)
            return;

        if (_inputDevice == null)
            return;

        bool mappingValid = _inputDevice.UpdateMappings(pendingUpdates);
        if (mappingValid == false)
        {
            // Revert to defaults
            RestoreDefaults();
            return;
        }

        // Store new settings
        SaveInputDeviceProfile();
    }

    /// <summary>
    /// Pesist input settings.
    /// </summary>
    private void SaveInputDeviceProfile()
    {
        if (_inputDevice == null)
            return;

        // Save mappings
        foreach (SFControlMapping controlMapping in _inputDevice.GameActionMappings.Values)
        {
            SFControlGameAction controlActionType = controlMapping.ControlActionType;

            // KeyCodeButton, KeyCodeAxis, IsAxis, IsInverted
            KeyValueStorage.SetValue(_inputDevice.OSJoystickName + ":" + controlActionType.ToString(), controlMapping.KeyCodeButton + ":" + controlMapping.KeyCodeAxis + ":" + controlMapping.IsAxis.ToString() + ":" + controlMapping.IsInverted + ":" + controlMapping.NegativeAxis);
        }

        _inputDevice.PendingConfiguration = false;
        _inputDevice.ConfiguredForSession = true;
    }

    public float ExecuteAction(SFControlGameAction actionType, bool navigationScreen = false, SFNavigationOrientation orientation = SFNavigationOrientation.None)
    {
        if (_initialized == false)
            return 0.0f;

        if (_inputDevice == null)
            return 0.0f;

        // Give preference to active device over keyboard
        float inputValue = _inputDevice.ExecuteAction(actionType, navigationScreen, orientation);
        if (inputValue != 0.0f)
            return inputValue;

        // If keyboard is connected/active, check for additional input.
        if (_keyboardInputDevice != null && _keyboardInputDevice != _inputDevice)
        {
            inputValue = _keyboardInputDevice.ExecuteAction(actionType, navigationScreen, orientation);
            if (inputValue != 0.0f)
                return inputValue;
        }

        return 0.0f;
    }

    public string GetKeyCode(SFControlGameAction controlActionType)
    {
        if (_initialized == false)
            return string.Empty;

        if (_inputDevice == null)
            return string.Empty;

        if (_inputDevice.GameActionMappings == null)
            return string.Empty;        

        SFControlMapping controlMapping = null;

        _inputDevice.GameActionMappings.TryGetValue(controlActionType, out controlMapping);

        if (controlMapping == null)
            return string.Empty;

        return (controlMapping.IsAxis ? controlMapping.KeyCodeAxis : controlMapping.KeyCodeButton.ToString());
    }

    public string GetAxisConfigurationName(string code, bool negative)
    {
        SFControllerConfiguration controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.OSName == _inputDevice.OSJoystickName);

        if (controllerConfiguration == null)
            return null;

        if (controllerConfiguration.InputDeviceControlProfile == null)
            return null;

        foreach (SFInputDeviceControlProfile inputDeviceControlProfile in controllerConfiguration.InputDeviceControlProfile)
        {
            if (inputDeviceControlProfile.ControlButtonText != code)
                continue;

            if (inputDeviceControlProfile.NegativeInput != negative)
                continue;

            return inputDeviceControlProfile.ControlActionText;
        }

        return null;
    }

    /// <summary>
    /// Return the Sprite for given keycode.
    /// </summary>
    /// <param name="keyCode"></param>
    /// <param name="isAxis"></param>
    /// <param name="isNegativeDirection"></param>
    /// <returns></returns>
    public Sprite[] GetKeyCodeControllerButtonImage(string keyCode, bool isAxis, bool isNegativeDirection)
    {
        if (_initialized == false)
            return null;

        if (keyCode == null)
            return null;

        if (_inputDevice == null)
            return null;

        SFControllerConfiguration controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.OSName == _inputDevice.OSJoystickName);

        if (controllerConfiguration == null)
            return null;

        if (controllerConfiguration.InputDeviceControlProfile == null)
            return null;

        foreach (SFInputDeviceControlProfile inputDeviceControlProfile in controllerConfiguration.InputDeviceControlProfile)
        {
            if (inputDeviceControlProfile.ControlButtonText != keyCode)
                continue;

            if (isAxis == false)
                return new Sprite[] { inputDeviceControlProfile.ControlSprite };

            if (isNegativeDirection)
            {
                if (inputDeviceControlProfile.NegativeInput == true)
                    return new Sprite[] { inputDeviceControlProfile.ControlSprite, inputDeviceControlProfile.InputSourceSprite };
            }
            else
            {
                if (inputDeviceControlProfile.NegativeInput == false)
                    return new Sprite[] { inputDeviceControlProfile.ControlSprite, inputDeviceControlProfile.InputSourceSprite };
            }
        }

        return null;
    }
    
    public SFControlMapping GetKeyboardControlMapping(SFControlGameAction action)
    {
        if (_keyboardInputDevice == null)
            return null;

        return _keyboardInputDevice.GameActionMappings[action];
    }

    public SFControlMapping GetControlMapping(SFControlGameAction controlActionType)
    {
        if (_initialized == false)
            return null;

        if (_inputDevice == null)
            return null;

        if (_inputDevice.GameActionMappings == null)
            return null;

        SFControlMapping controlMapping = null;
        _inputDevice.GameActionMappings.TryGetValue(controlActionType, out controlMapping);

        return controlMapping;
    }

    public SFControlMapping GetControlMapping(string keyCode)
    {
        if (_initialized == false)
            return null;

        if (_inputDevice == null)
            return null;

        if (_inputDevice.GameActionMappings == null)
            return null;

        // Iterate through configurations, stop at first match
        var match = _inputDevice.GameActionMappings.FirstOrDefault(x => x.Value.KeyCodeAxis == keyCode || x.Value.KeyCodeButton.ToString() == keyCode);

        return match.Value;
    }

    /// <summary>
    /// Refreshes the inputDevice if it changes.
    /// Looks for axis to poll connected controllers.
    /// Calls Input.GetJoystickNames
    /// </summary>
    public void PollForControllers()
    {
        if (Time.realtimeSinceStartup < _nextCheckTime)
            return;

        _nextCheckTime += _checkDelay;

        bool changed = false;
        List<string> controllersToRemove = new List<string>();
        string[] newControllers = Input.GetJoystickNames();
        if (newControllers != null && newControllers.Length > 0)
        {
            // Add any new controllers
            foreach (string newController in newControllers)
            {
                if (newController.Trim().Any() == false)
                    continue;

                // Skip webcams
                if (newController.IndexOf("webcam", StringComparison.OrdinalIgnoreCase) != -1)
                    continue;

                if (newController.IndexOf("mtk-tpd", StringComparison.OrdinalIgnoreCase) != -1)
                    continue;

                if (_connectedControllers.Contains(newController))
                    continue;

                _connectedControllers.Add(newController);
                changed = true;

                SFDebug.Log("Controller : " + newController + " has been attached.");
            }
        }

        // Look for any to delete.
        foreach (string oldController in _connectedControllers)
        {
            if (newControllers.Contains(oldController))
                continue;

            controllersToRemove.Add(oldController);
            changed = true;

            SFDebug.Log("Controller : " + oldController + " has been dettached.");
        }

        // Remove any old controllers
        foreach (string controllerToRemove in controllersToRemove)
            _connectedControllers.Remove(controllerToRemove);

        // On desktop, check if no devices are connected and no stored controller has been selected
        if (_connectedControllers.Any() == false)
        {
            switch (_runningPlatform)
            {
                case SFRunningPlatform.Windows:
                case SFRunningPlatform.Mac:

                    // Don't reset if already set to default.
                    if (_inputDevice != null && _inputDevice.ControllerType == SFControllerType.Keyboard)
                        break;

                    KeyValuePair<string, SFInputDeviceProfile> keyboardProfile = _inputDevicesProfiles.FirstOrDefault(x => x.Value.ControllerType == SFControllerType.Keyboard);
                    ConfigureInputDevice(keyboardProfile.Value);

                    // Nothing else to do
                    return;
            }
        }

        // Nothing has changed.
        if (changed == false)
            return;

        // If not default, we're good
        foreach (string joystickName in _connectedControllers)
        {
            SFDebug.Log("Checking for : " + joystickName);

            KeyValuePair<string, SFInputDeviceProfile> match = _inputDevicesProfiles.FirstOrDefault(x => joystickName.IndexOf(x.Key, StringComparison.OrdinalIgnoreCase) != -1);
            SFInputDeviceProfile configDevice = match.Value;
            if (configDevice == null)
                continue;

            SFControlsMenu inGameControlMenu = SFNavigationManager.Instance.GetControlsMenu();
            if (inGameControlMenu != null)
            {
                // Create menu bindings
                inGameControlMenu.AddController(joystickName.Trim());
            }

            ConfigureInputDevice(configDevice);
            return;
        }

        // There is controllers but no config exists
        SFInputDeviceProfile defaultInputDeviceProfile = new SFInputDeviceProfile()
        {
            ControllerType = SFControllerType.None,
            DisplayName = "NONE",
            GameActionMappings = null,
            OSJoystickName = "NONE",
            PendingConfiguration = false,
            PlatformCompatibility = new SFRunningPlatform[1],
        };

        if (_connectedControllers.Any())
        {
            string newJoystickName = _connectedControllers[0];
            switch (_runningPlatform)
            {
                case SFRunningPlatform.Windows:
                case SFRunningPlatform.Android:
                case SFRunningPlatform.AndroidTV:

                    defaultInputDeviceProfile = CreateInputDeviceProfile(newJoystickName, SFControllerType.GenericController);
                    LoadInputDeviceProfilePersistence(defaultInputDeviceProfile);

                    ConfigureInputDevice(defaultInputDeviceProfile);
                    _inputDevicesProfiles[newJoystickName] = defaultInputDeviceProfile;

                    SFDebug.Log("Adding new profile for joystick : " + newJoystickName + " using the default profile from : " + SFControllerType.GenericController);
                    break;

                case SFRunningPlatform.iOS:
                case SFRunningPlatform.Mac:
                    defaultInputDeviceProfile = CreateInputDeviceProfile(newJoystickName, SFControllerType.MFIGameControllerIos);
                    LoadInputDeviceProfilePersistence(defaultInputDeviceProfile);

                    ConfigureInputDevice(defaultInputDeviceProfile);
                    _inputDevicesProfiles[newJoystickName] = defaultInputDeviceProfile;

                    SFDebug.Log("Adding new profile for joystick : " + newJoystickName + " using the default profile from : " + SFControllerType.MFIGameControllerIos);
                    break;

                default:
                    break;
            }
        }
        else
        {
            ConfigureInputDevice(defaultInputDeviceProfile);
        }
    }

#if UNITY_ANDROID
    public bool isAndroidTv()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass context = new AndroidJavaClass("android.content.Context");
        AndroidJavaObject UI_MODE_SERVICE = context.GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");

        AndroidJavaObject uiModeManager = currentActivity.Call<AndroidJavaObject>("getSystemService", UI_MODE_SERVICE);
        int currentModeType = uiModeManager.Call<int>("getCurrentModeType");

        AndroidJavaClass configuration = new AndroidJavaClass("android.content.res.Configuration");
        int UI_MODE_TYPE_TELEVISION = configuration.GetStatic<int>("UI_MODE_TYPE_TELEVISION");

        return UI_MODE_TYPE_TELEVISION == currentModeType;
    }
#else
    public bool isAndroidTv()
    {
        return false;
    }
#endif

    // For up/down navigation in story menu
    public float GetMenuAxis(bool vertical)
    {
        List<string> axisNames = new List<string>();

        if (Input.GetKey(KeyCode.RightArrow) ||
            Input.GetKey(KeyCode.D) ||
            Input.GetKey(KeyCode.UpArrow) ||
            Input.GetKey(KeyCode.W))
        {
            return 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow) ||
            Input.GetKey(KeyCode.A) ||
            Input.GetKey(KeyCode.DownArrow) ||
            Input.GetKey(KeyCode.S))
        {
            return -1;
        }

        for (int i = 1; i <= 28; i++)
        {
            axisNames.Add("Joystick Axis " + i);
        }

        foreach(string axisName in axisNames)
        {
            float axisValue = Input.GetAxis(axisName);
            if (Mathf.Abs(axisValue) > 0.01f)
            {
                if (vertical && InvertUIYAxis)
                    return -axisValue;

                return axisValue;
            }
        }

        return 0;
    }

    public bool GetMenuButton()
    {
        if (Input.GetKeyDown(KeyCode.Space) ||
            Input.GetKeyDown(KeyCode.Return))
        {
            return true;
        }

        SFControlMapping backButtonMapping = GetControlMapping(SFControlGameAction.BackDeselect);
        SFControlMapping startMenuMapping = GetControlMapping(SFControlGameAction.ShowUpgradesAndSkinsWindow);

        // Check for any keyboard activity in case we're using a keyboard
        foreach (KeyCode code in _joystickKeyCodes)
        {
            if (backButtonMapping != null && backButtonMapping.IsAxis == false && backButtonMapping.KeyCodeButton == code)
                continue;

            if (startMenuMapping != null && startMenuMapping.IsAxis == false && startMenuMapping.KeyCodeButton == code)
                continue;

            if (Input.GetKeyDown(code))
            {
                return true;
            }
        }

        return false;
    }

    public SFControllerConfiguration GetCurrentControllerDefaultConfiguration()
    {
        return _currentControllerDefaultConfiguration;
    }
}
