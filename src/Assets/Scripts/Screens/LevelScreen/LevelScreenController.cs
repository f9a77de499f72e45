/*
 * Drives the match screen. PrepareScreen takes the level settings from the screen parameters and
 * shows the autoplay button once more than five matches have been played. Initialize then applies
 * random picks from the graphic preset, places goals, shadows, lines and colliders relative to the
 * camera's bottom edge, and passes settings and layout to MatchManager. It also stretches the
 * background art and spawns level objects. OnScreenReady logs tutorial progress and starts either
 * a normal game or a tutorial. Window events pause play through Time.timeScale, and the options
 * window can return a surrender.
 */
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using DorlaVia.View.Screen;
using System;
using System.Collections.Generic;
using DorlaVia.View.Window;
using I2.Loc;
using Facebook.Unity;

namespace Assets.Scripts.Screens.LevelScreen
{
    using Core.Graphic;
    using Objects.Branka;
    using UnityEngine;
    using UnityEngine.UI;

    public class LevelScreenController : PuppetBaseScreenController, IWindowManagerUpdateCallback
    {
        [Header("Screen Layout")]
        public float FieldWidth = 9.47f;
        /// <summary>
        /// Height of the floor above the camera's bottom edge, since UpdateLayout computes FloorY =
        /// -orthographicSize + FloorHeight.
        /// </summary>
        public float FloorHeight = 1.7f;

        [Header("Floor")]
        public float GrassYOffsetFromFloor = .3f;
        
        [Header("Sky")]
        public float SkyBottomYOffsetFromFloor = 1.7f;
        
        [Header("Tribuna")]
        public float TribunaBottomYOffsetFromFloor = .2f;

        [Header("UI")]
        public Button OptionsButton;
        public Button AutoplayButton;

        [DisableInInspector]
        public float FloorY;

        [Header("Screen Objects")]
        public Camera Camera;

        [Header("TutorialPrefabs")] 
        public TutorialAnimSetup BoxerTutorialPrefab;
        public TutorialAnimSetup IceTutorialPrefab;
        public TutorialAnimSetup LobKickTutorialPrefab;
        public TutorialAnimSetup StrongKickTutorialPrefab;

        [Header("Goals")] 
        public BrankaController LeftGoal;
        public BrankaController RightGoal;

        [Header("Lines")]
        public SpriteRenderer LeftFieldLines;
        public SpriteRenderer RightFieldLines;

        [Header("Goal Wheels")]
        public SpriteRenderer LeftGoalWheel;
        public SpriteRenderer RightGoalWheel;

        [Header("Shadows")] 
        public Transform BallShadow; 
        public Transform Player1Shadow;
        public Transform Player2Shadow;
        public SpriteRenderer Grass;
        public SpriteRenderer Ground;
        public SpriteRenderer Sky;
        public SpriteRenderer[] Clouds;
        public SpriteRenderer BackgroundFog;
        public SpriteRenderer Tribuna;
        public SpriteRenderer Spectators1;
        public SpriteRenderer Spectators2;

        [Header("Boundaries")]
        public LevelScreenBoundaries Boundaries;

        [Space(10)]
        public MatchManager MatchManager;
        /// <summary>
        /// Typed as the SoccerMatchManager LevelSettings class, not the LevelSettings class in this
        /// screen's namespace.
        /// </summary>
        public Assets.Scripts.SoccerMatchManager.LevelSettings Settings;

        [Space(10)]
        [SerializeField, DisableInInspector]
        private bool _paused;

        public bool Paused
        {
            get { return _paused; }
            set { SetPaused(value); }
        }

        /// <summary>
        /// Time scale saved when pausing starts and restored when it ends.
        /// </summary>
        private float _previousTimeScale;

        void Start()
        {

        }

        void OnEnable()
        {
            if (OptionsButton != null)
            {
                // Added here and removed in OnDisable as a pair, so enabling the screen again does
                // not stack duplicate handlers.
                OptionsButton.onClick.AddListener(OnOptionsClicked);
            }
        }

        void OnDisable()
        {
            if (OptionsButton != null)
            {
                OptionsButton.onClick.RemoveListener(OnOptionsClicked);
            }
        }

        public override void PrepareScreen(object[] list)
        {
            base.PrepareScreen(list);
            
            Settings = ParamUtils.GetType<Assets.Scripts.SoccerMatchManager.LevelSettings>(list);

            // This result replaces the one from the previous line. Array.Find returns null when no
            // list item has this type, and then Initialize skips all setup.
            Settings = (Assets.Scripts.SoccerMatchManager.LevelSettings) Array.Find(list, item => item is Assets.Scripts.SoccerMatchManager.LevelSettings);

            // AutoplayButton is used without a null check, so it must be linked. It appears only
            // after the sixth match, since 5 or fewer total matches hide it.
            if (GlobalData.StatsData.MatchesPlayedTotal <= 5)
            {
                AutoplayButton.gameObject.SetActive(false);
            } else
            {
                AutoplayButton.gameObject.SetActive(true);
            }

            // Runs during prepare, so layout and MatchManager settings are in place before
            // OnScreenReady starts play.
            Initialize();
        }

        public override void OnScreenReady()
        {
            base.OnScreenReady();

            CheckAndShowTutorial();
            // Wins 0, 1 and 2 log the start marker for the first, second and third match. From
            // three wins on, nothing is logged.
            if (GlobalData.StatsData.MatchesWonTotal < 3)
            {
                switch (GlobalData.StatsData.MatchesWonTotal)
                {
                    case 0:
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._1_1_match1Start);
                        break;
                    case 1:
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._2_1_match2Start);
                        break;
                    case 2:
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._5_1_match3Start);
                        break;
                    default:
                        break;
                }
            }
            
            // A match with neither tutorial flag starts a normal game. IsTutorial hides options
            // and starts the tutorial. IsTutorial2, or null Settings, falls through to the
            // tutorial as well.
            if (Settings != null && !Settings.IsTutorial && !Settings.IsTutorial2)
            {
                MatchManager.ResetShieldData();
                MatchManager.StartGame();
            } else if (Settings != null && Settings.IsTutorial)
            {
                if (OptionsButton != null)
                {
                    OptionsButton.gameObject.SetActive(false);
                }

                MatchManager.StartTutorial();
            } else
            {
                MatchManager.StartTutorial();
            }
        }

        public override void OnScreenActiveChange(bool activated)
        {
            base.OnScreenActiveChange(activated);

            if (!activated)
            {
                // Forces normal time whatever the pause state, so a scale of 0 from an open window
                // does not carry past this screen.
                Time.timeScale = 1f;
            }
        }

        public void OnWindowManagerUpdate(WindowEventType eventType, WindowDetail windowDetail)
        {
            // Opening pauses and AllClosed resumes; other event types are ignored. Because
            // SetPaused skips repeats, only the first of several stacked windows saves the time
            // scale.
            switch (eventType)
            {
                case WindowEventType.Opening:
                    Paused = true;
                    break;
                case WindowEventType.AllClosed:
                    Paused = false;
                    break;
            }
        }

        private void CheckAndShowTutorial()
        {
        }

        private void OnOptionsClicked()
        {
            // True for either tutorial flag, and passed to the settings window as its data.
            // Settings must not be null here.
            var settingsData = Settings.IsTutorial || Settings.IsTutorial2;
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.SettingsIngame, settingsData,
                OnOptionsClosed);
        }

        void OnOptionsClosed(WindowReturnData returnData)
        {
            var result = returnData.Result;

            // Only the exact string "surrender" acts. Any other result, including non-strings, is
            // ignored.
            if (result is string && (string) result == "surrender")
            {
                MatchManager.Surrender();
                
                if (OptionsButton != null)
                {
                    // Disabling the button stops the options window, and so a surrender, from
                    // being opened again.
                    OptionsButton.interactable = false;
                }
            }
        }

        void Initialize()
        {
            if (Settings != null)
            {
                InitFromSettings();
            }
        }

        void SetPaused(bool state)
        {
            // The early return keeps a repeated pause from saving the already zeroed scale.
            // Example: scale 1, pause saves 1 and sets 0, a second pause is ignored, and resume
            // restores 1.
            if (_paused == state)
            {
                return;
            }

            if (state)
            {
                _previousTimeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = _previousTimeScale;
            }

            _paused = state;
        }

        /// <summary>
        /// The order matters. Theme picks come first. UpdateLayout then sets FloorY. MatchManager
        /// then receives the settings. UpdateCustomGraphic last reads FloorY and the rects of the
        /// sprites just picked.
        /// </summary>
        void InitFromSettings()
        {
            if (Settings != null)
            {
                if (Settings.GraphicPreset != null)
                {
                    var graphicPreset = Settings.GraphicPreset;

                    //SKY
                    if (Sky != null)
                    {
                        // Each picker may return null, which leaves the renderer with the sprite
                        // or colour it already had.
                        var pickedSprite = WeightedProbabilitySprite.PickSprite(graphicPreset.SkyProbabilitySprites);

                        if (pickedSprite != null)
                        {
                            pickedSprite.ApplyToSpriteRenderer(Sky);
                        }
                    }

                    //BACKGROUND FOG
                    if (BackgroundFog != null)
                    {
                        // The fog takes the preset colour directly, with no random pick.
                        BackgroundFog.color = Settings.GraphicPreset.FogColor;
                    }

                    //GROUND
                    if (Ground != null)
                    {
                        var pickedColor = WeightedProbabilityColor.PickColor(graphicPreset.GroundProbabilityColors);

                        if (pickedColor != null)
                        {
                            pickedColor.ApplyToSpriteRenderer(Ground);
                        }
                    }

                    //GRASS
                    if (Grass != null)
                    {
                        var pickedSprite = WeightedProbabilitySprite.PickSprite(graphicPreset.GrassProbabilitySprites);

                        if (pickedSprite != null)
                        {
                            pickedSprite.ApplyToSpriteRenderer(Grass);
                        }
                    }

                    //CLOUDS
                    if (Clouds != null)
                    {
                        // One colour is picked and shared by every cloud.
                        var pickedColor = WeightedProbabilityColor.PickColor(graphicPreset.CloudProbabilityColors);

                        if (pickedColor != null)
                        {
                            for (int i = 0; i < Clouds.Length; ++i)
                            {
                                pickedColor.ApplyToSpriteRenderer(Clouds[i]);
                            }
                        }
                    }

                    //LEFT AND RIGHT FIELD LINES
                    {
                        // One pick is applied to both halves, so the left and right field lines
                        // always match.
                        var pickedSprite = WeightedProbabilitySprite.PickSprite(graphicPreset.LinesProbabilitySprites);

                        if (pickedSprite != null)
                        {
                            if (LeftFieldLines != null)
                            {
                                pickedSprite.ApplyToSpriteRenderer(LeftFieldLines);
                            }
                            
                            if (RightFieldLines != null)
                            {
                                pickedSprite.ApplyToSpriteRenderer(RightFieldLines);
                            }
                        }
                    }

                    //TRIBUNA
                    if (Tribuna != null)
                    {
                        var pickedSprite =
                            WeightedProbabilitySprite.PickSprite(graphicPreset.TribuneProbabilitySprites);

                        if (pickedSprite != null)
                        {
                            pickedSprite.ApplyToSpriteRenderer(Tribuna);
                        }
                    }

                    // SPAWN BACKGROUND PREFAB
                    if (graphicPreset.BackgroundPrefab != null)
                    {
                        // The background is created with no parent, and its LevelBackgroundPreset
                        // component is handed to MatchManager. GetComponent yields null if the
                        // prefab has none.
                        var go = Instantiate(graphicPreset.BackgroundPrefab, null, true);
                        MatchManager.LevelBackgroundPreset = go.GetComponent<LevelBackgroundPreset>();
                    }
                }

                UpdateLayout();

                if (MatchManager != null)
                {
                    MatchManager.ApplySettings(Settings);
                }

                UpdateCustomGraphic();

                AddLevelObjects(Settings.LevelObjects);
            }
        }

        private void AddLevelObjects(List<LevelObjectID> levelObjects)
        {
            Singleton<LevelPropsPresets>.Instance.InstantiateLevelObjects(levelObjects);
        }

        void UpdateLayout()
        {
            // Without a camera the whole layout is skipped and FloorY keeps its previous value.
            if (Camera == null)
            {
                Debug.LogError("Link Camera for layout to function!");
                return;
            }

            var orthoSize = Camera.orthographicSize;

            // Example: orthographic size 5 and FloorHeight 1.7 give FloorY = -3.3.
            FloorY = -orthoSize + FloorHeight;

            if (LeftGoal != null)
            {
                // With the default width, the goals sit at x = -4.735 and 4.735 on the floor line.
                LeftGoal.transform.localPosition = new Vector3(-FieldWidth / 2f, FloorY);
            }
            if (RightGoal != null)
            {
                RightGoal.transform.localPosition = new Vector3(FieldWidth / 2f, FloorY);
            }

            if (BallShadow != null)
            {
                BallShadow.transform.localPosition = new Vector3(0f, FloorY);
            }
            if (Player1Shadow != null)
            {
                Player1Shadow.transform.localPosition = new Vector3(0f, FloorY);
            }
            if (Player2Shadow != null)
            {
                Player2Shadow.transform.localPosition = new Vector3(0f, FloorY);
            }

            if (LeftFieldLines != null)
            {
                LeftFieldLines.transform.localPosition = new Vector3(0f, FloorY, 0f);
            }
            if (RightFieldLines != null)
            {
                RightFieldLines.transform.localPosition = new Vector3(0f, FloorY, 0f);
            }

            if (LeftGoalWheel != null)
            {
                // The wheels keep their x and are lifted 0.1 above the floor.
                LeftGoalWheel.transform.localPosition = new Vector3(LeftGoalWheel.transform.localPosition.x,
                    FloorY + .1f, 0f);
            }
            if (RightGoalWheel != null)
            {
                RightGoalWheel.transform.localPosition = new Vector3(RightGoalWheel.transform.localPosition.x,
                    FloorY + .1f, 0f);
            }

            if (Boundaries != null)
            {
                // FloorY is passed as the floor height, so the colliders follow the same floor
                // line as the goals.
                Boundaries.UpdateColliders(FloorY, FieldWidth);
            }

            if (MatchManager != null)
            {
                // MatchManager receives the same floor line and width used to place goals and
                // colliders.
                MatchManager.FloorY = FloorY;
                MatchManager.FieldWidth = FieldWidth;
            }
        }

        void UpdateCustomGraphic()
        {
            // Uses 1.5 times the orthographic size so the strips overshoot the view. Example: size
            // 5 and aspect 2 give 7.5 and a width of 15, while the visible half-width is 10.
            var orthoSize = Camera.orthographicSize * 1.5f;
            var width = Camera.aspect * orthoSize;

            if (Grass != null)
            {
                // Position -width with size 2 * width covers -width to +width when the sprite's
                // pivot is on its left edge.
                Grass.transform.localPosition = new Vector3(-width, FloorY + GrassYOffsetFromFloor); 
                Grass.size = new Vector2(2 * width, Grass.sprite.rect.height / 100); //divided by the ppu of the sprite
            }
            if (Ground != null)
            {
                Ground.transform.localPosition = new Vector3(-width, FloorY);
                // The ground is 1.5 times the floor height tall, for example 2.55 with FloorHeight
                // 1.7.
                Ground.size = new Vector2(width * 2, 1.5f * Mathf.Abs(FloorHeight));
            }
            if (Tribuna != null)
            {
                // The y adds the sprite's own height in world units to the offset above the floor.
                Tribuna.transform.localPosition = new Vector3(-width, FloorY + TribunaBottomYOffsetFromFloor + 
                    Tribuna.sprite.rect.height/100); 
                Tribuna.size = new Vector2(2 * width, Tribuna.sprite.rect.height / 100); 
            }
            if (Spectators1 != null)
            {
                // Spectators stay at their parent's origin, and only their width is stretched to
                // the screen.
                Spectators1.transform.localPosition = new Vector3(0, 0f);
                Spectators1.size = new Vector2(2 * width, Spectators1.sprite.rect.height / 100); 
            }
            if (Spectators2 != null)
            {
                Spectators2.transform.localPosition = new Vector3(0, 0f);
                Spectators2.size = new Vector2(2 * width, Spectators2.sprite.rect.height / 100); 
            }
            
            //--------------------restrain sky length
            if (Sky != null)
            {
                // Example: the enlarged size 7.5 and FloorY -3.3 with offset 1.7 give height 7.5 -
                // (-1.6) = 9.1.
                var height = orthoSize - (FloorY + SkyBottomYOffsetFromFloor);

                var rt = Sky.transform; //because if we parent sky to camera, we can shrink it as hell
                // Dividing the current bounds by the current scale gives the unscaled sprite size,
                // so the new scale is absolute rather than compounding on earlier calls. The scale
                // must not be zero.
                var myExtentsInLocalSpace = Sky.bounds.size;
                myExtentsInLocalSpace.x /= rt.localScale.x;
                myExtentsInLocalSpace.y /= rt.localScale.y;

                rt.localPosition = new Vector3(-width, orthoSize); //because local position depends how small/big camera is
                // The scale makes the sky exactly 2 * width wide and height tall, with its
                // position pinned to the left edge at the enlarged top.
                rt.localScale = new Vector3(width * 2 / myExtentsInLocalSpace.x, height / myExtentsInLocalSpace.y);
            }
        }
    }
}
