/*
 * Builds the campaign map once on Awake. A hand-written graph of helper records (level Id,
 * prerequisites, run data, column and four neighbours) is turned row by row into instantiated node
 * buttons, and then a line is drawn from each prerequisite to its dependent. Row placement relies
 * on the instance fields startY and currentLayer, which GetNodePositionInScrollRect advances as
 * the rows arrive. ConfigureNode relies on the node just created being the last Node under
 * nodesParent. After creation, explicit controller navigation is wired from the helper neighbours,
 * the content height is sized to the rows, and the default selection is made. A static sibling
 * index remembers the last selected node so re-enabling the menu restores focus, and a static back
 * action lets open popups close themselves when the menu goes back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class controls the campaign menu. Creates the data for the campaign nodes and brings them in the correct scene location.
/// </summary>
public class CampaignMenu : Menu
{
    /// <summary>
    /// Used to centre each node half a height below its row line and to pad the content height by
    /// one node.
    /// </summary>
    private const float NodeHeight = 100;
    private const float MarginBetweenNodes = 20;
    /// <summary>
    /// Column X offsets for NodePosition.LEFT, MIDDLE and RIGHT, in nodesParent's local space.
    /// </summary>
    private const float LeftX = -300;
    private const float MiddleX = 0f;
    private const float RightX = 300;
    /// <summary>
    /// Y of the current row line. It starts at 0 for row 0 and drops 270 per new row, ending at
    /// -1620 after all seven rows; a second build on the same instance would continue from that
    /// value.
    /// </summary>
    private float startY = 0f;
    /// <summary>
    /// Layer key of the last positioned node; its initial 0 matches the first row, so row 0 is not
    /// shifted down.
    /// </summary>
    private float currentLayer = 0;
    /// <summary>
    /// Sibling index of the last selected node tagged InitiallySelectable, or -1 when there is
    /// none. Being static, it outlives this instance and is reused when the menu is rebuilt or
    /// re-enabled; going back clears it.
    /// </summary>
    private static int onEnableCurrentlySelectedObject = -1;

    /// <summary>
    /// When set, Awake marks levels 0 through 120 completed before the map is built.
    /// </summary>
    [SerializeField]
    private bool debug = false;

    [SerializeField] private GameObject nodePrefab;
    [SerializeField] private Transform nodesParent;
    [SerializeField] private Transform linesParent;
    [SerializeField] private RectTransform content;
    [SerializeField] private Selectable backButton;
    [SerializeField] private EventSystem eventSystem;
    [SerializeField] private Scrollbar scrollbar;

    private GameManager gameManager;
    /// <summary>
    /// Lines whose prerequisite is the tutorial node (Id 0), kept so their color can be updated
    /// later without redrawing them.
    /// </summary>
    private List<Image> tutorialLines = new List<Image>();

    public Scrollbar Scrollbar
    {
        get
        {
            return scrollbar;
        }
    }

    /// <summary>
    /// Returns the constant node height, 100.
    /// </summary>
    public float HeightOfNodes
    {
        get
        {
            return NodeHeight;
        }
    }

    public RectTransform Content
    {
        get
        {
            return content;
        }
    }

    //This action gets set inside the menu that calls it anf get fired when the back is pressed
    public static Action OnBackToPreviousMenu { get; set; } = new Action(() => { });

    /// <summary>
    /// Turns every tracked tutorial line white once level 0 is in the current profile's completed
    /// list; otherwise the lines keep the color DrawLines gave them.
    /// </summary>
    public void FixLineColorsAfterTutorial()
    {
        if (PersistenceManager.Instance.CurrentProfile.CompletedLevels.Contains(0))
        {
            foreach (var tutorialLine in tutorialLines)
            {
                tutorialLine.color = new Color32(255, 255, 255, 255);
            }
        }
    }

    public override void BackToPreviousMenu()
    {
        // Handlers run before the base transition, so subscribers such as an open preview popup
        // close first. The remembered selection is then cleared, so the next build selects the
        // tutorial node.
        OnBackToPreviousMenu();
        onEnableCurrentlySelectedObject = -1;
        base.BackToPreviousMenu();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Unity runs Awake before the first OnEnable, so the nodes already exist here. The stored
        // index is applied to nodesParent's children, so it only finds the right node when the
        // tagged selection was one of those children. OnSelect is called directly alongside
        // Select, and GetIntoFocus runs as a coroutine on the restored node.
        if (onEnableCurrentlySelectedObject != -1)
        {
            eventSystem.firstSelectedGameObject = nodesParent.GetChild(onEnableCurrentlySelectedObject).gameObject;
            eventSystem.firstSelectedGameObject.GetComponent<Selectable>().Select();
            eventSystem.firstSelectedGameObject.GetComponent<Selectable>().OnSelect(null);

            StartCoroutine(eventSystem.firstSelectedGameObject.GetComponent<Node>().GetIntoFocus());
        }
    }

    protected override void Update()
    {
        base.Update();


        // Each frame this records the sibling index of the current selection if it is tagged
        // InitiallySelectable. Selecting anything untagged, such as the back button, leaves the
        // last value in place.
        if (eventSystem && eventSystem.currentSelectedGameObject && eventSystem.currentSelectedGameObject.CompareTag("InitiallySelectable"))
        {
            onEnableCurrentlySelectedObject = eventSystem.currentSelectedGameObject.transform.GetSiblingIndex();
        }
    }

    /// <summary>
    /// Nodes are built before lines because DrawLines reads positions and prerequisites from the
    /// Node components that InitializeNodeGameObjects creates.
    /// </summary>
    private void Awake()
    {
        if (gameManager == null)
        {
            gameManager = GameManager.Instance;
        }

        if (debug)
        {
            // Runs 121 times, covering ids 0 to 120 inclusive, not only the ids the nodes use.
            for (int i = 0; i < 121; i++)
            {
                PersistenceManager.Instance.AddCompletedLevel(i);
            }
        }

        // Resets the static back action to a no-op, so handlers added while an earlier menu
        // instance was open no longer fire.
        OnBackToPreviousMenu = new Action(() => { });

        //Initialize nodes
        InitializeNodeGameObjects();

        //Draw all the lines between the nodes
        DrawLines();
    }

    private void InitializeNodeGameObjects()
    {
        // Rows are visited in the dictionary's enumeration order, and GetNodePositionInScrollRect
        // steps startY whenever the layer key changes. With seven rows startY ends at -1620, so
        // the content height is set to 1620 + 100 = 1720.
        Dictionary<int, List<CampaignNodeHelper>> helperDictionary = CreateCampaignNodeHelper();

        //Create the node and its connection for each layer
        foreach (KeyValuePair<int, List<CampaignNodeHelper>> nodeHelperOnLayer in helperDictionary)
        {
            //Create the node and its connected nodes for that layer
            CreateNodesPerLayer(nodeHelperOnLayer);
        }

        //Increase by one node to acount for when an element of the last row is selected
        content.sizeDelta = new Vector2(content.sizeDelta.x, -startY + NodeHeight);

        //Create an array with the last 2 layer of nodes
        List<CampaignNodeHelper> lastLayers = new List<CampaignNodeHelper>();
        // Keys run from 0 to Count-1 because CreateCampaignNodeHelper adds the rows with a counter
        // from 0, so these are rows 6 and 5. This needs at least two rows.
        lastLayers.AddRange(helperDictionary[helperDictionary.Count - 1]);
        lastLayers.AddRange(helperDictionary[helperDictionary.Count - 2]);


        //Search in the array for the nodes to activate the scroll before snapping if they are selected 
        foreach (CampaignNodeHelper node in lastLayers)
        {
            node.LinkedGameObject.GetComponent<Node>().ShouldScrollInsteadOfSnapping = true;
        }

        //Get the final node game object of the last layer and add the listener to it to enlarge the content
        GameObject lastButton = helperDictionary.Last().Value.Last().LinkedGameObject;

        // When the final node is clicked and is not locked, the content grows 200 more (1720 to
        // 1920) to leave room below it for the preview popup. The node's OnClosePopup sets it back
        // to 1720. Both lambdas read startY when they run, and it no longer changes once the rows
        // are built.
        lastButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (lastButton.GetComponent<Node>().GetAvailability() != LevelStatus.locked)
            {
                //Increase by one node to acount for the campaign preview popup
                content.sizeDelta = new Vector2(content.sizeDelta.x, -startY + NodeHeight + 200);
            }
        });

        lastButton.GetComponent<Node>().OnClosePopup += () => { content.sizeDelta = new Vector2(content.sizeDelta.x, -startY + NodeHeight); };


        //Attach navigation in every node
        foreach (KeyValuePair<int, List<CampaignNodeHelper>> nodeHelperOnLayer in helperDictionary)
        {
            // Navigation is a struct, so each node's copy is edited and must be assigned back to
            // its Selectable for any change to take effect.
            foreach (CampaignNodeHelper node in nodeHelperOnLayer.Value)
            {
                //Get current selectable navigation
                Navigation temporaryNavigation = node.LinkedGameObject.GetComponent<Selectable>().navigation;

                //Set the custom navigation mode
                temporaryNavigation.mode = Navigation.Mode.Explicit;

                //Set explicitly the navigation for each direction
                temporaryNavigation.selectOnLeft = node.LeftNode?.LinkedGameObject.GetComponent<Selectable>();
                temporaryNavigation.selectOnRight = node.RightNode?.LinkedGameObject.GetComponent<Selectable>();

                // A node with no right neighbour sends right to the scrollbar instead of leaving
                // right navigation empty.
                if(temporaryNavigation.selectOnRight == null)
                {
                    temporaryNavigation.selectOnRight = scrollbar;
                }

                //The first row has no challenege completition map to select on the up
                if (nodeHelperOnLayer.Key > 0)
                {
                    // Row 0 keeps whatever selectOnUp the copied navigation already had. On lower
                    // rows a null UpNode gives a null target, so pressing up does nothing there.
                    temporaryNavigation.selectOnUp = node.UpNode?.LinkedGameObject.GetComponent<Selectable>();
                }
                //The last row should select the back button on the down
                if (nodeHelperOnLayer.Key < helperDictionary.Count - 1)
                {
                    // Rows above the last follow DownNode, where null means no move down, as for
                    // the middle shell node. The bottom row goes down to the back button.
                    temporaryNavigation.selectOnDown = node.DownNode?.LinkedGameObject.GetComponent<Selectable>();
                }
                else
                {
                    temporaryNavigation.selectOnDown = backButton;
                }

                //Set the custom navigation 
                node.LinkedGameObject.GetComponent<Selectable>().navigation = temporaryNavigation;
            }
        }

        // When level 120 is completed and achievement 0 is still locked, the campaign achievement
        // is checked, level 130 (the row-0 left node) is marked completed, and that node is
        // clicked one frame later. Without level 120 the row-0 left node is hidden. With 120
        // completed and the achievement already unlocked, it stays visible and is not clicked.
        if (PersistenceManager.Instance.CurrentProfile.CompletedLevels.Contains(120))
        {
            if (!PersistenceManager.Instance.IsAchievementUnlocked(0))
            {
                PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.CompletedCampaign, 0);
                PersistenceManager.Instance.AddCompletedLevel(130);
                StartCoroutine(InvokeAfterDelay(helperDictionary[0][0].LinkedGameObject.GetComponent<Button>()));
            }
        }
        else
        {
            helperDictionary[0][0].LinkedGameObject.SetActive(false);
        }

        // With no remembered selection, row 0's second entry, the tutorial node, becomes both the
        // first and the current selection; otherwise OnEnable restores the remembered node.
        if (onEnableCurrentlySelectedObject == -1)
        {
            eventSystem.firstSelectedGameObject = helperDictionary[0][1].LinkedGameObject;
            eventSystem.SetSelectedGameObject(helperDictionary[0][1].LinkedGameObject);
        }
    }

    /// <summary>
    /// Defers the click by one frame, so it runs after Awake and the rest of the current frame have
    /// finished rather than in the middle of building the map.
    /// </summary>
    private IEnumerator InvokeAfterDelay(Button b)
    {
        yield return null;
        b.onClick.Invoke();
    }

    /// <summary>
    /// Creates one node per helper in list order. That order fixes each node's sibling index under
    /// nodesParent and decides which prerequisites ConfigureNode can already find.
    /// </summary>
    private void CreateNodesPerLayer(KeyValuePair<int, List<CampaignNodeHelper>> nodeHelperOnLayer)
    {
        List<CampaignNodeHelper> nodeOnLayer = nodeHelperOnLayer.Value;

        GameObject[] createdNodes = new GameObject[nodeOnLayer.Count];

        for (int i = 0; i < createdNodes.Length; i++)
        {
            //Get a node in the correct position (if we're in the first row or last one then middle cordinates of the node, otherwise change needed
            Vector3 nodePosition = GetNodePositionInScrollRect(nodeOnLayer[i].NodePosition, nodeHelperOnLayer.Key);

            //Instantiate the node prefab
            createdNodes[i] = Instantiate(nodePrefab);

            //Set position and parent of the node
            createdNodes[i].transform.localPosition = nodePosition;
            // With worldPositionStays false, the localPosition set before parenting is kept as a
            // position in nodesParent's local space.
            createdNodes[i].transform.SetParent(nodesParent, false);

            //Set to active
            createdNodes[i].SetActive(true);

            // The node must already be active and parented here. ConfigureNode finds it as the
            // last Node returned by GetComponentsInChildren, which skips inactive objects by
            // default.
            ConfigureNode(nodeOnLayer[i]);

            // Linked only after configuration. Navigation wiring, the bottom-row flags and the
            // default selection all reach the GameObject through this.
            nodeOnLayer[i].LinkedGameObject = createdNodes[i];
        }
    }

    /// <summary>
    /// Configures the newest Node under nodesParent. Each helper prerequisite is matched by Id
    /// against the Nodes that already exist, and a prerequisite not yet created is silently
    /// dropped, so prerequisites must come earlier in creation order. For node 70, Nodes 50 and 40
    /// from row 2 are found and passed in that order. The completion callback adds this helper's Id
    /// to the completed levels.
    /// </summary>
    private void ConfigureNode(CampaignNodeHelper nodeCreator)
    {
        List<Node> temporaryPrerequisites = new List<Node>();

        Node[] nodes = nodesParent.GetComponentsInChildren<Node>();

        Node node = nodes.Last();

        foreach (var prerequisite in nodeCreator.Prerequisites)
        {
            foreach (var temporaryNode in nodes)
            {
                if (prerequisite.Id == temporaryNode.Id)
                {
                    temporaryPrerequisites.Add(temporaryNode);
                    break;
                }
            }
        }

        node.ConfigureNode(nodeCreator.Id, temporaryPrerequisites, nodeCreator.RunDataToLoad, () =>
        {
            PersistenceManager.Instance.AddCompletedLevel(nodeCreator.Id);
        });
    }

    /// <summary>
    /// Draws one line per prerequisite pair between the two nodes' world positions, named
    /// prerequisite Id then node Id, e.g. "40-70". Only active nodes are visited, so a hidden row-0
    /// node gets no lines; it has no prerequisites in any case.
    /// </summary>
    private void DrawLines()
    {
        //Get all the node scripts of the current page
        Node[] nodes = nodesParent.GetComponentsInChildren<Node>();

        //For every node set
        foreach (var node in nodes)
        {
            //All it's prerequisties
            foreach (var prerequisite in node.Prerequisites)
            {
                //And construct the name of the line based on their IDS
                string nameOfLine = string.Format("{0}-{1}", prerequisite.Id, node.Id);

                //Set the starting position to be the prerequisty node
                Vector3 startingPosition = new Vector3
                {
                    x = prerequisite.transform.position.x,
                    y = prerequisite.transform.position.y,
                    z = prerequisite.transform.position.z
                };

                //And the ending position to be the node itself
                Vector3 endPosition = new Vector3
                {
                    x = node.transform.position.x,
                    y = node.transform.position.y,
                    z = node.transform.position.z
                };

                //Spawn the line gameobject
                GameObject lineObject = DrawMeshes.DrawUILine(nameOfLine, startingPosition, endPosition, 4f, linesParent);
                // Y and Z scale are forced to 1, while X keeps the value DrawUILine set.
                RectTransform lineTransform = lineObject.GetComponent<RectTransform>();

                //Fix the scaling
                lineTransform.localScale = new Vector3(lineTransform.localScale.x, 1f, 1f);

                //Change the line color based on the status of the node
                Image lineImage = lineObject.GetComponent<Image>();

                // The color follows the prerequisite's status, not the dependent's: a line turns
                // white once the node it starts from is completed, and otherwise keeps
                // DrawUILine's color.
                ChangeLineColor(lineImage, prerequisite);

                //Check if the prereq is from the tutorial - we need to keep track of those to change their colors
                if (prerequisite.Id == 0)
                {
                    // The three lines into row 1 start at the tutorial node and are tracked here
                    // for FixLineColorsAfterTutorial.
                    tutorialLines.Add(lineImage);
                }
            }
        }
    }

    /// <summary>
    /// Status is asked of PersistenceManager with the node's own Id and its prerequisite Nodes.
    /// </summary>
    private void ChangeLineColor(Image line, Node node)
    {
        if (PersistenceManager.Instance.CheckLevelStatus(node.Id, node.Prerequisites) == LevelStatus.completed)
        {
            line.color = new Color32(255, 255, 255, 255);
        }
    }

    private Vector3 GetNodePositionInScrollRect(NodePosition nodePosition, int layer)
    {
        //Get the X position in the scroll rect
        float nodePositionX;
        // Any unrecognised position falls back to the left column.
        switch (nodePosition)
        {
            case NodePosition.LEFT:
                nodePositionX = LeftX;
                break;
            case NodePosition.MIDDLE:
                nodePositionX = MiddleX;
                break;
            case NodePosition.RIGHT:
                nodePositionX = RightX;
                break;
            default:
                nodePositionX = LeftX;
                break;
        }

        //Store the current layer to know when to change the Y position
        if (this.currentLayer != layer)
        {
            // A new row begins whenever the layer differs from the previous call, moving startY
            // down 270. Calls must come grouped by layer in rising order starting at 0: row 0
            // keeps startY at 0, row 1 gets -270 and row 6 gets -1620.
            this.currentLayer = layer;
            startY -= 270f;
        }


        // The node sits half a height below its row line; for example, row 2 gives y = -540 - 50 =
        // -590.
        Vector3 nodePositionInScrollRect = new Vector3(nodePositionX, startY - NodeHeight / 2, 0f);

        return nodePositionInScrollRect;
    }

    /// <summary>
    /// Defines the campaign graph by hand. Each helper gets an Id, prerequisite helpers, run data
    /// and a column, then four neighbour links, and finally the helpers are grouped into rows keyed
    /// 0 to 6 in display order. Neighbour links are set separately from prerequisites and rows, so
    /// changing the layout means editing all three.
    /// </summary>
    private Dictionary<int, List<CampaignNodeHelper>> CreateCampaignNodeHelper()
    {
        Dictionary<int, List<CampaignNodeHelper>> nodesPerLineCreators = new Dictionary<int, List<CampaignNodeHelper>>();

        //We create temporary variables for each node, so we can link the next teams up
        CampaignNodeHelper tutorialNode = new CampaignNodeHelper()
        {
            Id = 0,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                },
            RunDataToLoad = null,
            NodePosition = NodePosition.MIDDLE
        };

        // Id 130 is the level marked completed when level 120 is first found completed; like the
        // tutorial node it has no prerequisites and no run data.
        CampaignNodeHelper campaignDoneNode = new CampaignNodeHelper()
        {
            Id = 130,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                },
            RunDataToLoad = null,
            NodePosition = NodePosition.LEFT
        };

        CampaignNodeHelper pinataYNode = new CampaignNodeHelper()
        {
            Id = 10,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                tutorialNode
            },
            RunDataToLoad = new PinataRunData()
            {
                AxisType = AxisType.Y,
                ScoreToReach = 400
            },
            NodePosition = NodePosition.LEFT
        };

        CampaignNodeHelper pinataXNode = new CampaignNodeHelper()
        {
            Id = 20,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                tutorialNode
            },
            RunDataToLoad = new PinataRunData()
            {
                AxisType = AxisType.X,
                ScoreToReach = 400
            },
            NodePosition = NodePosition.MIDDLE
        };

        CampaignNodeHelper pinataZNode = new CampaignNodeHelper()
        {
            Id = 30,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                tutorialNode
            },
            RunDataToLoad = new PinataRunData()
            {
                AxisType = AxisType.Z,
                ScoreToReach = 400
            },
            NodePosition = NodePosition.RIGHT
        };

        CampaignNodeHelper shellGameYNode = new CampaignNodeHelper()
        {
            Id = 40,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                pinataYNode
            },
            RunDataToLoad = new ShellGameRunData()
            {
                AxisType = AxisType.Y,
                ScoreToReach = 5
            },
            NodePosition = NodePosition.LEFT
        };

        CampaignNodeHelper shellGameXNode = new CampaignNodeHelper()
        {
            Id = 50,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                pinataXNode
            },
            RunDataToLoad = new ShellGameRunData()
            {
                AxisType = AxisType.X,
                ScoreToReach = 5
            },
            NodePosition = NodePosition.MIDDLE
        };

        CampaignNodeHelper shellGameZNode = new CampaignNodeHelper()
        {
            Id = 60,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                pinataZNode
            },
            RunDataToLoad = new ShellGameRunData()
            {
                AxisType = AxisType.Z,
                ScoreToReach = 5
            },
            NodePosition = NodePosition.RIGHT
        };

        CampaignNodeHelper dartsGameXYNode = new CampaignNodeHelper()
        {
            Id = 70,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                shellGameXNode, shellGameYNode
            },
            RunDataToLoad = new GM2RunData()
            {
                AxisType = AxisType.XY,
                ScoreToReach = 3
            },
            NodePosition = NodePosition.LEFT
        };

        CampaignNodeHelper ufoGameXZNode = new CampaignNodeHelper()
        {
            Id = 80,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                shellGameXNode, shellGameZNode
            },
            RunDataToLoad = new UfoRunData()
            {
                AxisType = AxisType.XZ,
                ScoreToReach = 2
            },
            NodePosition = NodePosition.RIGHT
        };

        CampaignNodeHelper dartsGameXYNode2 = new CampaignNodeHelper()
        {
            Id = 71,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                dartsGameXYNode
            },
            RunDataToLoad = new GM2RunData()
            {
                AxisType = AxisType.XY,
                ScoreToReach = 6
            },
            NodePosition = NodePosition.LEFT
        };

        CampaignNodeHelper ufoGameXZNode2 = new CampaignNodeHelper()
        {
            Id = 81,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                ufoGameXZNode
            },
            RunDataToLoad = new UfoRunData()
            {
                AxisType = AxisType.XZ,
                ScoreToReach = 3
            },
            NodePosition = NodePosition.RIGHT
        };

        CampaignNodeHelper submarineGameXYNode = new CampaignNodeHelper()
        {
            Id = 90,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                dartsGameXYNode2
            },
            RunDataToLoad = new SubmarineGameRunData()
            {
                AxisType = AxisType.XY
            },
            NodePosition = NodePosition.LEFT
        };

        CampaignNodeHelper submarineGameZYNode = new CampaignNodeHelper()
        {
            Id = 100,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                dartsGameXYNode2 , ufoGameXZNode2
            },
            RunDataToLoad = new SubmarineGameRunData()
            {
                AxisType = AxisType.ZY
            },
            NodePosition = NodePosition.MIDDLE
        };

        CampaignNodeHelper submarineGameXZNode = new CampaignNodeHelper()
        {
            Id = 110,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                ufoGameXZNode2
                },
            RunDataToLoad = new SubmarineGameRunData()
            {
                AxisType = AxisType.XZ
            },
            NodePosition = NodePosition.RIGHT
        };

        // The final node needs all three row-5 submarine nodes. It is the only one with
        // MaxCameraCharge and AxisType.XYZ, which the preview popup turns into a "3D-" scene
        // prefix.
        CampaignNodeHelper submarineGameXYZNode = new CampaignNodeHelper()
        {
            Id = 120,
            Prerequisites = new List<CampaignNodeHelper>()
            {
                submarineGameXYNode, submarineGameXZNode , submarineGameZYNode
            },
            RunDataToLoad = new SubmarineGameRunData()
            {
                AxisType = AxisType.XYZ,
                MaxCameraCharge = 15
            },
            NodePosition = NodePosition.MIDDLE
        };

        //Set navigation for every node
        tutorialNode.LeftNode = campaignDoneNode;
        // The campaign-done node sits at LEFT and the tutorial at MIDDLE in row 0, so left from
        // the tutorial reaches the campaign-done node and right leads back.
        tutorialNode.RightNode = null;
        tutorialNode.DownNode = pinataXNode;
        tutorialNode.UpNode = null;

        campaignDoneNode.LeftNode = null;
        campaignDoneNode.RightNode = tutorialNode;
        campaignDoneNode.DownNode = null;
        campaignDoneNode.UpNode = null;

        pinataYNode.LeftNode = null;
        pinataYNode.RightNode = pinataXNode;
        pinataYNode.DownNode = shellGameYNode;
        pinataYNode.UpNode = tutorialNode;
        pinataXNode.LeftNode = pinataYNode;
        pinataXNode.RightNode = pinataZNode;
        pinataXNode.DownNode = shellGameXNode;
        pinataXNode.UpNode = tutorialNode;
        pinataZNode.LeftNode = pinataXNode;
        pinataZNode.RightNode = null;
        pinataZNode.DownNode = shellGameZNode;
        pinataZNode.UpNode = tutorialNode;

        shellGameYNode.LeftNode = null;
        shellGameYNode.RightNode = shellGameXNode;
        shellGameYNode.DownNode = dartsGameXYNode;
        shellGameYNode.UpNode = pinataYNode;
        shellGameXNode.LeftNode = shellGameYNode;
        shellGameXNode.RightNode = shellGameZNode;
        shellGameXNode.DownNode = null;
        shellGameXNode.UpNode = pinataXNode;
        shellGameZNode.LeftNode = shellGameXNode;
        shellGameZNode.RightNode = null;
        shellGameZNode.DownNode = ufoGameXZNode;
        shellGameZNode.UpNode = pinataZNode;

        dartsGameXYNode.LeftNode = null;
        dartsGameXYNode.RightNode = ufoGameXZNode;
        dartsGameXYNode.DownNode = dartsGameXYNode2;
        dartsGameXYNode.UpNode = shellGameYNode;
        ufoGameXZNode.LeftNode = dartsGameXYNode;
        ufoGameXZNode.RightNode = null;
        ufoGameXZNode.DownNode = ufoGameXZNode2;
        ufoGameXZNode.UpNode = shellGameZNode;

        dartsGameXYNode2.LeftNode = null;
        dartsGameXYNode2.RightNode = ufoGameXZNode2;
        dartsGameXYNode2.DownNode = submarineGameXYNode;
        dartsGameXYNode2.UpNode = dartsGameXYNode;
        ufoGameXZNode2.LeftNode = dartsGameXYNode2;
        ufoGameXZNode2.RightNode = null;
        ufoGameXZNode2.DownNode = submarineGameXZNode;
        ufoGameXZNode2.UpNode = ufoGameXZNode;

        submarineGameXYNode.LeftNode = null;
        submarineGameXYNode.RightNode = submarineGameZYNode;
        submarineGameXYNode.DownNode = submarineGameXYZNode;
        submarineGameXYNode.UpNode = dartsGameXYNode2;
        submarineGameZYNode.LeftNode = submarineGameXYNode;
        submarineGameZYNode.RightNode = submarineGameXZNode;
        submarineGameZYNode.DownNode = submarineGameXYZNode;
        submarineGameZYNode.UpNode = null;
        submarineGameXZNode.LeftNode = submarineGameZYNode;
        submarineGameXZNode.RightNode = null;
        submarineGameXZNode.DownNode = submarineGameXYZNode;
        submarineGameXZNode.UpNode = ufoGameXZNode2;
        submarineGameXYZNode.LeftNode = null;
        submarineGameXYZNode.RightNode = null;
        submarineGameXYZNode.DownNode = null;
        submarineGameXYZNode.UpNode = submarineGameZYNode;

        //Save them in the campaign progression
        int id = 0;
        // Row order matters: InitializeNodeGameObjects reads row 0's first entry as the
        // campaign-done node and its second as the tutorial node. Sibling indices stored for
        // restoring focus also follow this creation order.
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            campaignDoneNode, tutorialNode

            });
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            pinataYNode, pinataXNode, pinataZNode
            });
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            shellGameYNode, shellGameXNode, shellGameZNode
            });
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            dartsGameXYNode, ufoGameXZNode

            });
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            dartsGameXYNode2 , ufoGameXZNode2

            });
        // Row 5 lists ZY before XZ and XY. List order sets creation order only; screen position
        // comes from each helper's NodePosition.
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            submarineGameZYNode, submarineGameXZNode, submarineGameXYNode
            });
        nodesPerLineCreators.Add(id++, new List<CampaignNodeHelper>()
        {
            submarineGameXYZNode
            });

        return nodesPerLineCreators;
    }

    //Helper class to store the data of each node. Will be trimmed dowm in the node itself
    private class CampaignNodeHelper
    {
        /// <summary>
        /// Build-time record of one level. Prerequisites and neighbour links point at other
        /// helpers, and ConfigureNode copies the Id, prerequisites and run data onto the Node
        /// component.
        /// </summary>
        public int Id { get; set; }
        public List<CampaignNodeHelper> Prerequisites { get; set; }
        public BaseRunData RunDataToLoad { get; set; }
        public NodePosition NodePosition { get; set; }
        /// <summary>
        /// Null until CreateNodesPerLayer instantiates the node. Navigation wiring dereferences it
        /// for every non-null neighbour, so every neighbour must belong to some row.
        /// </summary>
        public GameObject LinkedGameObject { get; set; }
        public CampaignNodeHelper LeftNode { get; set; }
        public CampaignNodeHelper RightNode { get; set; }
        public CampaignNodeHelper UpNode { get; set; }
        public CampaignNodeHelper DownNode { get; set; }
    }
}
