/*
 * Describes one stage of human items for the UFO tasks: the city layout, a count of humans per
 * color, and text-hiding distance thresholds. The color constructor fills the color counts and
 * builds taskId and a new Guid; AddMeshes then maps meshes to colors, and GenItems, seeded with
 * seed, creates one AdaptivityHuman per counted human of each color that has a mesh.
 * CalculateItemParametersUfo2D turns each open item's distance to the Player-tagged object, color
 * share and threshold into a parameter list and stores difficulty, discrimination and guessing
 * probability; UpdateItemParameter reruns it with the same functions.
 */
using AdaptivityCore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class UfoStage2D : IAdaptivityStage
{
        /// <summary>
        /// Each name's ordinal is the slot of its value in the parameter list built in
        /// CalculateItemParametersUfo2D, so reordering or adding names changes what the item
        /// functions receive at each index.
        /// </summary>
        public enum Ufo2DStageParamIndices
        {
            HUMAN_COUNT,
            X_DISTANCE,
            Z_DISTANCE,
            DEGREE,
            BLOCKS,
            HUMAN_SPEED,
            COLOR_RATIO,
            HIDE_DISTANCE_TEXT,
            HUMAN_DISTANCE,
        }  


        /// <summary>
        /// Same defaults as CityBuilder's tables; CityBuilder.BuildCity(stage) adopts these and
        /// reads the 16 entries by index.
        /// </summary>
        [NonSerialized]
        private (Vector3,float)[] cityEnvironmentPositions = {
            (new Vector3(-20.0f, 0f, -20.0f),-90f),
            (new Vector3(-10.0f, 0f, -20.0f),-90f),
            (new Vector3(0.0f, 0f, -20.0f),-90f),
            (new Vector3(10.0f, 0f, -20.0f),-90f),
            (new Vector3(20.0f, 0f, -20.0f),-90f),

            (new Vector3(20.0f, 0f, -10.0f),180f),
            (new Vector3(20.0f, 0f, 0.0f),180f),
            (new Vector3(20.0f, 0f, 10.0f),180f),

            (new Vector3(20.0f, 0f, 20.0f),-90f),
            (new Vector3(10.0f, 0f, 20.0f),-90f),
            (new Vector3(0.0f, 0f, 20.0f),-90f),
            (new Vector3(-10.0f, 0f, 20.0f),-90f),
            (new Vector3(-20.0f, 0f, 20.0f),-90f),

            (new Vector3(-20.0f, 0f, -10.0f),180f),
            (new Vector3(-20.0f, 0f,0.0f),180f),
            (new Vector3(-20.0f, 0f,10.0f),180f),
        };

        /// <summary>
        /// Its Length, 9 here, is the BLOCKS parameter of every item.
        /// </summary>
        [NonSerialized]
        private Vector3[] cityBlockPositions = {
            new Vector3(0.0f, 0f, 0.0f),
            new Vector3(10.0f, 0f, 0.0f),
            new Vector3(-10.0f, 0f, 0.0f),
            new Vector3(0.0f, 0f, 10.0f),
            new Vector3(0.0f, 0f, -10.0f),
            new Vector3(10.0f, 0f, 10.0f),
            new Vector3(10.0f, 0f, -10.0f),
            new Vector3(-10.0f, 0f, 10.0f),
            new Vector3(-10.0f, 0f, -10.0f),

        };

        /// <summary>
        ///    Object speed. Humans will walk with steady speed.
        /// </summary>
        [SerializeField] const float HumanSpeed = 2f;

        /// <summary>
        ///     Distribution of human colors to match with distribution of human meshes.
        /// </summary>
        [SerializeField] private Dictionary<AdaptivityHuman.HumanColors, int> colorDistribution;

        /// <summary>
        /// Id of task
        /// </summary>
        [SerializeField] private string taskId;

        /// <summary>
        /// Stage guid 
        /// </summary>
        [SerializeField] private string guid;


        /// <summary>
        /// Set on each CalculateItemParametersUfo2D call and reused by UpdateItemParameter;
        /// excluded from serialization, so after deserializing they are null and the defaults
        /// apply.
        /// </summary>
        [NonSerialized]
        private Func<List<float>, float> difficultyFuncUfo2D;

        [NonSerialized]
        private Func<List<float>, float> discriminationFuncUfo2D;

        [NonSerialized]
        private Func<List<float>, float> guessingProbFuncUfo2D;

        
        [NonSerialized]
        private Transform player;
        /// <summary>
        /// Seed for this stage to produce same parameters.
        /// </summary>
        [SerializeField] private int seed;

        [NonSerialized]
        private Mesh[] meshes;


        //Distance stufen, nach der gucken wir wer wird befragt
        [SerializeField] private float hideDistanceTextMaxDistance;
        /// <summary>
        /// Per color, the first human gets the min as text threshold, each further one the step
        /// more, capped at the max; see GenItems.
        /// </summary>
        [SerializeField] private float hideDistanceTextMinDistance;
        [SerializeField] private float hideDistanceTextStepDistance;

        /// <summary>
        /// Dictionary to keep track, which ability has been used and 
        /// therefore which ability already has generated list of items.
        /// </summary>
        private Dictionary<AbilityType, bool> wereItemsGenerated = new Dictionary<AbilityType, bool>();

        /// <summary>
        /// Humans to question.
        /// </summary>
        [SerializeField] private List<AdaptivityHuman> items = new List<AdaptivityHuman>();
        /// <summary>
        ///     Human item pool where this stage belongs to.
        /// </summary>
        [SerializeField] private int poolIdx = -1;

        /// <summary>
        /// Filled only by AddMeshes; GenItems creates no humans for a color missing here.
        /// </summary>
        [NonSerialized]
        private Dictionary<AdaptivityHuman.HumanColors, Mesh> meshesForColor = new Dictionary<AdaptivityHuman.HumanColors, Mesh>();


        /// <summary>
        /// Denominator of COLOR_RATIO; the color constructor replaces 60 with the sum of the five
        /// counts.
        /// </summary>
        [SerializeField] private int humanCount = 60;

        [SerializeField] private string humanMeshDifficulty="easy";

        [NonSerialized]
        private string stageIdprefix = "ufostage";

    public (Vector3, float)[] CityEnvironmentPositions { get => cityEnvironmentPositions; set => cityEnvironmentPositions = value; }
    public Vector3[] CityBlockPositions { get => cityBlockPositions; set => cityBlockPositions = value; }
    /// <summary>
    /// Exposes the live list that GenItems fills.
    /// </summary>
    public List<AdaptivityHuman> Items => items;

    public Transform Player { get => player; set => player = value; }
    public string HumanMeshDifficulty { get => humanMeshDifficulty; set => humanMeshDifficulty = value; }

    #region Properties
    public int Seed { get => seed; set => seed = value; }
        /// <summary>
        /// Counts colors with a positive count, e.g. red 10, yellow 5 and the rest 0 give 2.
        /// </summary>
        public int HumanColors => colorDistribution.Count((e) => { return e.Value > 0; });
        public string TaskId { 
            get => taskId; 
            set {
                // Write-once: only a null taskId is replaced, so the id built by the color
                // constructor cannot be overwritten.
                if (taskId == null)
                    taskId = value;
            } 
            
        }

        public int PoolIdx
        {
            get => poolIdx;
            set
            {
                // Starts at -1 and accepts a value only while still negative, so the first
                // non-negative index sticks.
                if (poolIdx < 0)
                    poolIdx = value;
            }
        }

        /// <summary>
        /// Replacing the dictionary does not update humanCount, which COLOR_RATIO divides by.
        /// </summary>
        public Dictionary<AdaptivityHuman.HumanColors, int> ColorDistribution { get => colorDistribution; set => colorDistribution = value; }
        public float HideDistanceTextMaxDistance { get => hideDistanceTextMaxDistance; }
        public float HideDistanceTextMinDistance { get => hideDistanceTextMinDistance; }
        public float HideDistanceTextStepDistance { get => hideDistanceTextStepDistance; }
        public string Guid { get => guid; set => guid = value; }

        #endregion

        #region Constructors

        /// <summary>
        /// Every color gets a key even with count 0, so indexing colorDistribution by any of the
        /// five colors later finds a value.
        /// </summary>
        public UfoStage2D(int red = 0, int yellow = 0, int green = 0, int darkBlue = 0, int lightBlue = 0, float text_max_distance = 0, float text_step_distance = 0, float text_min_distance = 0)
        {
            colorDistribution = new Dictionary<AdaptivityHuman.HumanColors, int>();
            colorDistribution.Add(AdaptivityHuman.HumanColors.RED, red);
            colorDistribution.Add(AdaptivityHuman.HumanColors.YELLOW, yellow);
            colorDistribution.Add(AdaptivityHuman.HumanColors.GREEN, green);
            colorDistribution.Add(AdaptivityHuman.HumanColors.DARK_BLUE, darkBlue);

            colorDistribution.Add(AdaptivityHuman.HumanColors.LIGHT_BLUE, lightBlue);

            hideDistanceTextMaxDistance = text_max_distance;
            hideDistanceTextMinDistance = text_min_distance;
            hideDistanceTextStepDistance = text_step_distance;


            // Total humans; e.g. red 10 and yellow 5 give 15.
            humanCount = red + yellow + green + darkBlue + lightBlue;

            // seed is not assigned before this line, so its default 0 appears; red 10, yellow 5
            // and all else 0 give ufostage_0_10_5_0_0_0_0_0_0.
            taskId = stageIdprefix+"_" + seed + "_" + red + "_" + yellow + "_" + green + "_" + darkBlue +"_" + lightBlue + "_" + text_max_distance + "_" + text_step_distance+"_"+ text_min_distance;

            // A fresh Guid per construction; GenItems copies it into each human's StageGuid.
            Guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Sets only humanCount; colorDistribution, taskId and Guid stay unset until assigned
        /// through their properties.
        /// </summary>
        public UfoStage2D(int humanCount)
        {
            
            this.humanCount = humanCount;
        }

        #endregion

        #region Item Creation

      


        /// <summary>
        /// Matches meshes by exact name and ignores other names. Dictionary.Add throws
        /// ArgumentException on a repeated color, so two meshes with one of these names, or a
        /// second call, fail.
        /// </summary>
        public void AddMeshes(Mesh[] meshes) {
            this.meshes = meshes;

            // in unity we have different names defined (the same names will lead to a warning)
            // with this procedure we give the first list the corresponding HumanColor.
            foreach (Mesh m in meshes)
            {
                if (m.name.Equals("Human_001"))
                {

                    meshesForColor.Add(AdaptivityHuman.HumanColors.RED, m);
                }
                else if (m.name.Equals("Human_002"))
                {
                    meshesForColor.Add(AdaptivityHuman.HumanColors.GREEN, m);
                }
                else if (m.name.Equals("Human_003"))
                {
                    meshesForColor.Add(AdaptivityHuman.HumanColors.YELLOW, m);
                }
                else if (m.name.Equals("Human_004"))
                {
                    meshesForColor.Add(AdaptivityHuman.HumanColors.LIGHT_BLUE, m);
                }
                else if (m.name.Equals("Human_005"))
                {
                     meshesForColor.Add(AdaptivityHuman.HumanColors.DARK_BLUE, m);
                }
                
            }
        }

        public List<AdaptivityItem> GenItems(AbilityType abilityType, 
                Func<List<float>, float> difficultyFunc = null, 
                Func<List<float>, float> discriminationFunc = null, 
                Func<List<float>, float> guessingProbFunc = null)
        {
            // Only the four UFO ability types are handled; any other throws
            // NotImplementedException.
            if (abilityType == AbilityType.Ufo || abilityType == AbilityType.ufo2d|| abilityType == AbilityType.ufo3d||abilityType == AbilityType.ufo4d)
            {



                // Create humans in this stage
                UnityEngine.Random.InitState(seed);

                // Random was reseeded with seed just above, so a stage gives the same positions
                // each time. id counts across all colors, giving suffixes 0 to n-1 within one
                // call.
                int id = 0;

                foreach (AdaptivityHuman.HumanColors c in colorDistribution.Keys)
                {

                    //check wether a mesh for the current color exists.
                    if (meshesForColor.ContainsKey(c))
                    {

                        // Colors without a mesh are skipped, yet their count stays in humanCount.
                        int distribution = colorDistribution[c];

                       
                        // Restarts at the min for each color.
                        float hideDTDistance = hideDistanceTextMinDistance;

                        for (int i = 0; i < distribution; i++)
                        {
                            AdaptivityHuman human = new AdaptivityHuman();


                            //Spawn Position empfindlich für performance, kann zum flackern von der schift zu neuen blöcken führen
                            int x = UnityEngine.Random.Range(-20, 20);
                            // Integer Range excludes its maximum, so x and z are -20 to 19.
                            int z = UnityEngine.Random.Range(-20, 20);
                            
                            // Mesh and color come from the same key, so each human's mesh matches
                            // its color.
                            human.Mesh =this.meshesForColor[c];
                            human.Color = c;
                            human.SpawnPosition = new Vector3(x, 0.5f, z);
                            human.Speed = HumanSpeed;
                            human.Outcome = AdaptivityItem.AnswerState.UNDEFINED;
                            human.Stage = this;
                            human.StageGuid = Guid;
                            human.TaskId = CreateTaskId(id);
                            
                            // E.g. min 2, step 1, max 4 give thresholds 2, 3, 4, 4 and so on.
                            human.HideDistanceTextThreshold = hideDTDistance < hideDistanceTextMaxDistance ? hideDTDistance : hideDistanceTextMaxDistance;
                           
                            // Appended, so a second GenItems call adds a further set of humans to
                            // items.
                            items.Add(human);

                            hideDTDistance += hideDistanceTextStepDistance;
                            id++;
                        }
                    } 
                }

                // Parameters are computed right away for all humans, including any from earlier
                // calls.
                return CalculateItemParametersUfo2D(difficultyFunc, discriminationFunc, guessingProbFunc);
            }
            else
                throw new NotImplementedException();
            
        }

        /// <summary>
        /// The ability type is ignored; the functions set by GenItems are used again.
        /// </summary>
        public void UpdateItemParameter(AbilityType a)
        {
           
                // Null fields, as before any GenItems call, fall back to the UfoItemFunctions
                // defaults there.
                CalculateItemParametersUfo2D(difficultyFuncUfo2D, discriminationFuncUfo2D, guessingProbFuncUfo2D);
           

        }


        /// <summary>
        /// Calculates the parameters for all items in this stage.
        /// </summary>
        /// <param name="difficultyFunc">Function to calculate item difficulty. Params(List<float>):float</param>
        /// <param name="discriminationFunc">Function to calculate item discrimination. Params(List<float>):float</param>
        /// <param name="guessingProbFunc">Function to calculate item guessing probability. Params(List<float>):float</param>
        private List<AdaptivityItem> CalculateItemParametersUfo2D(Func<List<float>, float> difficultyFunc = null, Func<List<float>, float> discriminationFunc = null, Func<List<float>, float> guessingProbFunc = null)
        {
            // Instantiate item functions
            UfoItemFunctions itemFunctions = new UfoItemFunctions();

            // Set functions to be used
            this.difficultyFuncUfo2D = difficultyFunc ?? itemFunctions.HumanDifficulty;
            // The resolved functions are kept in fields so UpdateItemParameter repeats this
            // calculation with them.
            this.discriminationFuncUfo2D = discriminationFunc ?? itemFunctions.HumanDiscriminatingPower;
            this.guessingProbFuncUfo2D = guessingProbFunc ?? itemFunctions.HumanGuessingProbability;


            // Calculate parameter for each item
            foreach (AdaptivityHuman item in items)
            {
                // Nine zeros, one per enum name; each value below is put at its own index.
                List<float> parameter = new List<float>();
                // Create parameter list with empty values
                for (int i = 0; i < Enum.GetNames(typeof(Ufo2DStageParamIndices)).Length; i++)
                {
                    parameter.Add(0f);
                }

                
                 int x = -1;
                 int z = -1;

                
                    // Until the human is spawned its spawn position is used, then its current one.
                    if (item.Reference == null)
                    {
                        // The int cast truncates toward zero: 3.9 gives 3, -3.9 gives -3.
                        x = (int)item.SpawnPosition.x;
                        z = (int)item.SpawnPosition.z;

                    }
                    

                    else{
                        
                        x = (int) item.Reference.position.x;
                        z = (int) item.Reference.position.z;
                    }
                

                
                // Looked up by tag for every item, not through Player; an active Player-tagged
                // object must exist or the transform access fails.
                Vector3 pl = GameObject.FindGameObjectWithTag("Player").transform.position;

                // Items with any other outcome keep the parameters from their last calculation.
                if (item.Outcome == AdaptivityItem.AnswerState.UNDEFINED
                    || item.Outcome == AdaptivityItem.AnswerState.SUPPORTED)
                {


                    // Assigned, not inserted, so each value stays at its enum index.
                    parameter[(int)Ufo2DStageParamIndices.HUMAN_COUNT] = items.Count;

                    float delta_x = Mathf.Abs(x - pl.x);
                    float delta_z = Mathf.Abs(z - pl.z);
                    parameter[(int)Ufo2DStageParamIndices.X_DISTANCE] = delta_x;

                    parameter[(int)Ufo2DStageParamIndices.Z_DISTANCE] = delta_z;
                    // DEGREE is always 0 and HUMAN_SPEED keeps its 0 from the list setup.
                    parameter[(int)Ufo2DStageParamIndices.DEGREE] = 0;
                    parameter[(int)Ufo2DStageParamIndices.BLOCKS] = cityBlockPositions.Length;
                    // Planar distance ignoring height, e.g. human (3, 4) and player (0, 0) give 5.
                    parameter[(int)Ufo2DStageParamIndices.HUMAN_DISTANCE] = Vector2.Distance(new Vector2(x, z),new Vector2(pl.x,pl.z));

                    // Share of this color among all humans, e.g. 10 of 15 gives about 0.667.
                    float colorRatio =  ((float)colorDistribution[item.Color])/ humanCount;

                    parameter[(int)Ufo2DStageParamIndices.COLOR_RATIO] = colorRatio;

                    parameter[(int)Ufo2DStageParamIndices.HIDE_DISTANCE_TEXT] = item.HideDistanceTextThreshold;

                    // All three functions get the same list.
                    item.Difficulty = this.difficultyFuncUfo2D(parameter);

                    item.DiscriminatingPower = this.discriminationFuncUfo2D(parameter);
                    item.GuessingProbability = this.guessingProbFuncUfo2D(parameter);
                }
            }

            // A new list each call, holding the same item objects.
            return items.ToList<AdaptivityItem>();
        }

        /// <summary>
        /// Helper function that gets all active humans from scene.
        /// </summary>
        /// <returns>List of human object transforms.</returns>
        private List<Transform> GetAllHumanPositions()
        {
            // Finds active objects tagged Human and keeps only their transforms.
            List<Transform> humans = GameObject.FindGameObjectsWithTag("Human").ToList().Select(g => g.transform).ToList();

            return humans;
        }



        private string CreateTaskId(int suffix)
        {
            // E.g. suffix 3 gives the stage's TaskId followed by _human_3.
            return TaskId + "_human_" + suffix;
        }
        #endregion

        #region Item Answering
        #endregion
    }
