using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoBehaviour
{
    /// <summary>
    /// Track piece IDs 0 to 3 are the straight pieces: GenerateRoad and PutRoadByID stretch 0 and 2
    /// along local Y and 1 and 3 along local X.
    /// </summary>
    const int NORMAL = 0;
    const int ARENA = 1;

    /// <summary>
    /// Scratch list reused by FindARoadID. It is cleared and refilled with the candidate IDs for
    /// each pick, and rejected candidates are removed from it.
    /// </summary>
    List<int> nextRoadList = new List<int>();

    /// <summary>
    /// Road pool: allRoads holds every instance ever created, usingRoads holds those on the track,
    /// and availableRoads holds the parked ones that GetRoadByID can reuse.
    /// </summary>
    public static List<Road> availableRoads;
    public static List<Road> usingRoads;
    public static List<Road> allRoads;

    public Road[] roadPrefabs;

    /// <summary>
    /// Piece most recently fetched by GetRoadByID; GenerateRoad and PutRoadByID then position and
    /// scale it.
    /// </summary>
    public static Road currentRoad;
    /// <summary>
    /// Tail of the track. New pieces attach at its nextPosTransform, and RemoveLastRoad steps it
    /// back through previousRoad.
    /// </summary>
    public static Road lastRoad;

    public OverRoad[] overRoads;
    public static OverRoad currentOverRoad;

    public float distanceStartGen;
    public float distanceStopGen;

    public Road startRoadSegment;

    public OverlapRoad[] overlapRoads;
    public static bool isOverlapping;

    public static int currentDirection = 0;
    public static bool isGenerating;

    /// <summary>
    /// The two most recent IDs passed to GetRoadByID, oldest first. FindARoadID uses them to refuse
    /// a third identical piece in a row.
    /// </summary>
    public static int[] lastRoadIDs;

    public float overRoadAlpha;
    public static int currentOverRoadID;

    public float roadScaleFactor;

    public float distanceToKillRoad;
    public BoxCollider2D overlapChecker;

    public static bool roundRoadSpawned;

    public float minStraightRoadLength;
    public float maxStraightRoadLength;

    public float minRoundRoadSize;
    public float maxRoundRoadSize;

    /// <summary>
    /// Count of pieces fetched since the run began. It gates gem, shield and round-road spawning,
    /// and Init keeps it when the run is continued.
    /// </summary>
    public static int roadGenerated;

    public float roundRoadRate;

    public float startRoundLength;

    public int[] upRightSegments;
    public int[] upLeftSegments;
    public int[] downRightSegments;
    public int[] downLeftSegments;
    public int[] leftUpSegments;
    public int[] leftDownSegments;
    public int[] rightUpSegments;
    public int[] rightDownSegments;

    public int level0;
    public int level1;
    public int level2;

    public Gem[] gems;
    public float gemRate;
    public int roadToStartSpawnGem;
    public static int currentGemIndex;
    public float gemTimeDisappear;

    public static Vector3 lastOverRoadPos;

    public Shield[] shields;
    public float shieldRate;
    public int roadToStartSpawnShield;
    public static int currentShieldIndex;
    /// <summary>
    /// Pieces generated since the last shield. SpawnShield resets it to zero, and a shield may only
    /// appear once it reaches minRoadCountToSpawnShield.
    /// </summary>
    public static int lastRoadShield;
    public int minRoadCountToSpawnShield;

    public Animator circleFXAnim;

    public GameObject obstaclePrefab;
    public float obstacleRate;
    public int scoreToStartSpawnObstacle;
    public float distanceBetweenObstacle;
    public static List<GameObject> usingObstacles;
    public static List<GameObject> availableObstacles;
    public static List<GameObject> allObstacles;
    public static GameObject currentObstacle;
    public static Vector3 lastObstaclePos;
    public static List<RoadCollider> obstacleRoadColliders;
    public Transform noRegretColliderTransform;

    /// <summary>
    /// True when the most recent GenerateRoad placed an obstacle. Update will not start a round
    /// road directly after an obstacle.
    /// </summary>
    public static bool justSpawnObstacle;

    /// <summary>
    /// Creates the shared static pools and history so that Init and CleanUp can clear and refill
    /// them later.
    /// </summary>
    private void Awake() {
        availableRoads = new List<Road>();
        usingRoads = new List<Road>();
        allRoads = new List<Road>();

        availableObstacles = new List<GameObject>();
        usingObstacles = new List<GameObject>();
        allObstacles = new List<GameObject>();

        obstacleRoadColliders = new List<RoadCollider>();

        lastRoadIDs = new int[2];

        lastRoad = startRoadSegment;

        currentOverRoadID = 0;

        currentGemIndex = 0;
    }

    // Update is called once per frame
    void Update()
    {
        

        // Generation and culling run only while in the scene, with the character alive, in the
        // NORMAL game mode.
        if(SceneManager.gameState == "Scene" && CharacterManager.isAlive && GameModeManager.gameMode == NORMAL)
        {
            if(!isGenerating)
            {
                // Subtracting the camera position and then camera.z times Vector3.back adds the
                // camera's z back, so the camera's depth does not count toward the distance.
                if((lastRoad.nextPosTransform.position - Camera.main.transform.position - Camera.main.transform.position.z*Vector3.back).magnitude 
                    <= distanceStartGen)
                {
                    // With probability roundRoadRate the flag is cleared, which allows one round
                    // road during this burst. Otherwise it is set, and none can appear.
                    if(Random.value < roundRoadRate)
                    {
                        roundRoadSpawned = false;
                    }
                    else
                    {
                        roundRoadSpawned = true;
                    }
                    
                    isGenerating = true;
                    // Keeps appending pieces until the track end is beyond distanceStopGen from
                    // the camera. A -1 from FindARoadID removes the tail piece instead, so the
                    // loop can back out of a dead end and try again from the previous piece.
                    while((lastRoad.nextPosTransform.position - Camera.main.transform.position - Camera.main.transform.position.z*Vector3.back).magnitude 
                        <= distanceStopGen)
                    {
                        GenerateRoad(-1);
                        // A round road starts only when heading in direction 0, no obstacle was
                        // just placed, no round road has appeared this burst, and more than level2
                        // pieces exist. It also needs a vertical gap of at least maxRoundRoadSize
                        // times 1.28 since the last over road. For example, a max size of 5 needs
                        // a gap of 6.4.
                        if(currentDirection == 0 && !justSpawnObstacle && !roundRoadSpawned && roadGenerated > level2)
                        {
                            if(currentRoad.nextPosTransform.position.y - lastOverRoadPos.y >= maxRoundRoadSize*1.28f)
                            {
                                if(Random.value < 0.5f)
                                {
                                    GenerateRoundRoad(true);
                                }
                                else
                                {
                                    GenerateRoundRoad(false);
                                }
                            }
                        }
                    }
                    isGenerating = false;
                }
            }
            // Culling runs every frame, even when no generation happened.
            ScanForUnusedRoads();
        }
    }

    /// <summary>
    /// Resets the track for a new run or a continue. In NORMAL mode it rebuilds the pools, then
    /// seeds three fixed pieces from the start segment.
    /// </summary>
    public void Init()
    {
        if(GameModeManager.gameMode == NORMAL)
        {
            // Holding isGenerating true while resetting keeps Update from starting a burst
            // part-way through the reset.
            isGenerating = true;
            justSpawnObstacle = false;
            currentDirection = 0;
            // Starting the counter at the minimum makes a shield possible on the first eligible
            // piece.
            lastRoadShield = minRoadCountToSpawnShield;
            lastRoad = startRoadSegment;
            lastOverRoadPos = lastRoad.nextPosTransform.position;
            noRegretColliderTransform.position = (Vector3.down + Vector3.left)*198f;
            if(!SceneManager.alreadyContinued)
            {
                roadGenerated = 0;
            }
            lastRoadIDs[0] = lastRoadIDs[1] = -1;
            lastObstaclePos = startRoadSegment.transform.position;
            CleanUp();
            // Adding x times Vector3.left zeroes the start segment's x while keeping its y and z.
            startRoadSegment.transform.position = startRoadSegment.transform.position + startRoadSegment.transform.position.x*Vector3.left;
            isGenerating = false;
            // One of two fixed three-piece openings is chosen with equal odds. The explicit IDs
            // skip FindARoadID, and so skip its overlap and repeat checks.
            if(Random.value < 0.5f)
            {
                GenerateRoad(20);
                GenerateRoad(22);
                GenerateRoad(0);
            }
            else
            {
                GenerateRoad(21);
                GenerateRoad(26);
                GenerateRoad(0);
            }
        }
        else
        {
            // Outside NORMAL mode, only the pools are reset and the start segment is moved 198
            // units to the right.
            CleanUp();
            startRoadSegment.transform.position = startRoadSegment.transform.position + Vector3.right*198f;
        }
        
    }

    /// <summary>
    /// Returns every pooled road, obstacle, gem and shield to its parking position. Afterwards the
    /// start segment is the only road in use.
    /// </summary>
    void CleanUp()
    {
        availableRoads.Clear();
        usingRoads.Clear();
        usingRoads.Add(startRoadSegment);
        for(int i = 0; i < allRoads.Count; ++i)
        {
            availableRoads.Add(allRoads[i]);
            // Each kind of pooled object is parked at its own fixed position. The same position is
            // used again wherever that kind is returned.
            allRoads[i].transform.position = Vector3.down*68f;
            allRoads[i].theGem = null;
            allRoads[i].theShield = null;
            for(int j = 0; j < allRoads[i].allColliders.Length; ++j)
            {
                // Colliders are reset to triggers. GetRoadByID and SpawnObstacle make them solid
                // again when protectMode is on.
                allRoads[i].allColliders[j].isTrigger = true;
            }
        }
        for(int i = 0; i < overRoads.Length; ++i)
        {
            // Over roads are left active but with their sprite hidden until a round road places
            // one.
            overRoads[i].isActive = true;
            overRoads[i].transform.position = 68f*(Vector3.right + Vector3.down);
            overRoads[i].roadSprite.gameObject.SetActive(false);
            
        }

        availableObstacles.Clear();
        usingObstacles.Clear();
        for(int i = 0; i < allObstacles.Count; ++i)
        {
            availableObstacles.Add(allObstacles[i]);
            allObstacles[i].transform.position = Vector3.down*168f;
            allObstacles[i].GetComponent<Collider2D>().isTrigger = true;
        }

        for(int i = 0; i < gems.Length; ++i)
        {
            gems[i].transform.position = (Vector3.left + Vector3.down)*86f;
            gems[i].isActive = false;
        }

        for(int i = 0; i < shields.Length; ++i)
        {
            shields[i].transform.position = Vector3.down*128f;
            shields[i].isActive = false;
        }
    }

    /// <summary>
    /// Returns pieces to the pool when they pass the distance test and their noRegret is inactive.
    /// Pieces with roadID -1 are never culled.
    /// </summary>
    void ScanForUnusedRoads()
    {
        for(int i = 0; i < usingRoads.Count; ++i)
        {
            if(usingRoads[i].roadID != -1)
            {
                if((usingRoads[i].transform.position - Camera.main.transform.position).magnitude <= -distanceToKillRoad
                    && !usingRoads[i].noRegret.isActive)
                {
                    usingRoads[i].transform.position = Vector3.down*68f;
                    availableRoads.Add(usingRoads[i]);
                    // A culled piece releases any gem or shield it owns, parking the item and
                    // clearing the link so the next user of the piece starts without one.
                    if(usingRoads[i].theGem != null)
                    {
                        usingRoads[i].theGem.transform.position = (Vector3.left + Vector3.down)*86f;
                        usingRoads[i].theGem.isActive = false;
                        usingRoads[i].theGem = null;
                    }
                    if(usingRoads[i].theShield != null)
                    {
                        usingRoads[i].theShield.transform.position = (Vector3.left + Vector3.down)*128f;
                        usingRoads[i].theShield.isActive = false;
                        usingRoads[i].theShield = null;
                    }
                    usingRoads.RemoveAt(i);
                    // The index is stepped back after RemoveAt so that the element shifted into
                    // slot i is still checked.
                    --i;
                }
            }
        }
    }

    /// <summary>
    /// Gems are used round-robin. The oldest slot is simply moved, whether or not it is still
    /// showing elsewhere.
    /// </summary>
    void SpawnGem(Vector3 pos)
    {
        gems[currentGemIndex].transform.position = pos;
        gems[currentGemIndex].anim.SetTrigger("Appear");
        gems[currentGemIndex].isActive = true;
        currentGemIndex = (currentGemIndex + 1)%gems.Length;
    }
    /// <summary>
    /// Shields are handed out round-robin like gems. Spawning one also restarts the count of pieces
    /// since the last shield.
    /// </summary>
    void SpawnShield(Vector3 pos)
    {
        shields[currentShieldIndex].transform.position = pos;
        shields[currentShieldIndex].anim.SetTrigger("Appear");
        shields[currentShieldIndex].isActive = true;
        currentShieldIndex = (currentShieldIndex + 1)%shields.Length;
        lastRoadShield = 0;
    }

    public void VanishAllGemsAndShields()
    {
        StartCoroutine(VanishAllGemsAndShieldsDelay());
    }

    /// <summary>
    /// Triggers the Disappear animation on each active gem, then on each active shield, waiting
    /// gemTimeDisappear before each one so that they vanish one after another.
    /// </summary>
    IEnumerator VanishAllGemsAndShieldsDelay()
    {
        yield return new WaitForSeconds(0.0486f);
        for(int i = 0; i < gems.Length; ++i)
        {
            if(gems[i].isActive)
            {
                yield return new WaitForSeconds(gemTimeDisappear);
                gems[i].anim.SetTrigger("Disappear");
            }
        }
        for(int i = 0; i < shields.Length; ++i)
        {
            if(shields[i].isActive)
            {
                yield return new WaitForSeconds(gemTimeDisappear);
                shields[i].anim.SetTrigger("Disappear");
            }
        }
    }

    public void PlayCircleFX(Vector3 pos)
    {
        circleFXAnim.transform.position = pos;
        circleFXAnim.SetTrigger("Blast");
    }

    /// <summary>
    /// Fetches a piece with this ID from the pool, or instantiates roadPrefabs[id] if none is free.
    /// Reuse relies on a pooled piece's roadID matching its prefab index. If several match, the
    /// last one in the list is taken.
    /// </summary>
    void GetRoadByID(int id)
    {
        int roadIndex = -1;
        for(int i = 0; i < availableRoads.Count; ++i)
        {
            if(availableRoads[i].roadID == id)
            {
                roadIndex = i;
            }
        }
        if(roadIndex >= 0)
        {
            currentRoad = availableRoads[roadIndex];
            availableRoads.RemoveAt(roadIndex);
        }
        else
        {
            currentRoad = Instantiate<Road>(roadPrefabs[id], Vector3.zero, Quaternion.identity);
            allRoads.Add(currentRoad);
        }

        // A reused piece may carry an over road from an earlier round road, so its sprite is
        // hidden again and the over road is re-enabled.
        if(currentRoad.roadOver != null)
        {
            
            currentRoad.roadOver.roadSprite.gameObject.SetActive(false);
            currentRoad.roadOver.isActive = true;
        }
        usingRoads.Add(currentRoad);
        currentRoad.roadSpriteRenderer.color = Managers.themeManager.roadColors[ThemeManager.currentTheme];
        // IDs 12 to 19 have extra sprite renderers that also take the current theme's road color.
        if(currentRoad.roadID >= 12 && currentRoad.roadID <= 19)
        {
            for(int i = 0; i < currentRoad.roadSpriteRenderers2.Length; ++i)
            {
                currentRoad.roadSpriteRenderers2[i].color = Managers.themeManager.roadColors[ThemeManager.currentTheme];
            }
        }

        // Each fetched piece starts with its noRegret active and its first collider container
        // shown, which also keeps the piece from being culled while that flag stays set.
        currentRoad.noRegret.isActive = true;
        if(currentRoad.noRegret.firstColliderContainer != null)
        {
            currentRoad.noRegret.firstColliderContainer.SetActive(true);
            currentRoad.noRegret.secondColliderContainer.SetActive(false);
        }

        for(int i = 0; i < currentRoad.allColliders.Length; ++i)
        {
            // In protectMode the colliders are solid, and otherwise they are triggers. The same
            // rule is applied to obstacles in SpawnObstacle.
            if(CharacterManager.protectMode)
            {
                currentRoad.allColliders[i].isTrigger = false;
            }
            else
            {
                currentRoad.allColliders[i].isTrigger = true;
            }
        }

        // Shifts the two-ID history. For example, a history of {3, 5} followed by fetching 7
        // becomes {5, 7}.
        lastRoadIDs[0] = lastRoadIDs[1];
        lastRoadIDs[1] = id;
        ++roadGenerated;
    }

    /// <summary>
    /// Picks a random successor of lastRoad that fits, or returns -1 if none does. The candidate
    /// table depends on the score: above level1 uses nextNormalRoads, above level0 uses
    /// nextLevel1Roads, and otherwise nextLevel0Roads.
    /// </summary>
    int FindARoadID()
    {
        int roadIndex = 0;
        int i = 0;
        int toReturn = -1;
        nextRoadList.Clear();
        if(SceneManager.score > level1)
        {
            for(i = 0; i < lastRoad.nextNormalRoads.Length; ++i)
            {
                nextRoadList.Add(lastRoad.nextNormalRoads[i]);
            }
        }
        else if(SceneManager.score > level0)
        {
            for(i = 0; i < lastRoad.nextLevel1Roads.Length; ++i)
            {
                nextRoadList.Add(lastRoad.nextLevel1Roads[i]);
            }
        }
        else
        {
            for(i = 0; i < lastRoad.nextLevel0Roads.Length; ++i)
            {
                nextRoadList.Add(lastRoad.nextLevel0Roads[i]);
            }
        }
        isOverlapping = true;
        while(isOverlapping)
        {
            // Range 0 to 99 modulo the count gives an index into the candidates. For example, with
            // 3 candidates, 47 % 3 gives index 2.
            roadIndex = Random.Range(0, 100)%nextRoadList.Count;
            toReturn = nextRoadList[roadIndex];
            
            // The candidate's overlap proxy, indexed by road ID, is moved to the track end for the
            // bounds test and then parked again afterwards.
            overlapRoads[nextRoadList[roadIndex]].transform.position = lastRoad.nextPosTransform.position;
            isOverlapping = false;
            if(usingRoads.Count > 0)
            {   
                for(i = 0; i < usingRoads.Count; ++i)
                {
                    for(int j = 0; j < overlapRoads[nextRoadList[roadIndex]].overlapBounds.Length; ++j)
                    {
                        SpriteRenderer sr = overlapRoads[nextRoadList[roadIndex]].overlapBounds[j];
                        for(int k = 0; k < usingRoads[i].boundObjects.Length; ++k)
                        {
                            // Any intersection between the proxy's bounds and any bound object of
                            // any road in use marks the candidate as overlapping.
                            if(sr.bounds.Intersects(usingRoads[i].boundObjects[k].bounds))
                            {
                                isOverlapping = true;
                            }
                        }
                    }
                }
            }
            overlapRoads[nextRoadList[roadIndex]].transform.position = Vector3.down*68f;
            // A candidate is also rejected if it would be the third identical ID in a row. For
            // example, a history of {4, 4} rejects 4.
            if(isOverlapping || (lastRoadIDs[0] == lastRoadIDs[1] && lastRoadIDs[1] == toReturn))
            {
                isOverlapping = true;
                // Rejected candidates are dropped, so each one is tried at most once. When none
                // remain, the loop ends with an empty list.
                nextRoadList.RemoveAt(roadIndex);
                if(nextRoadList.Count <= 0)
                {
                    isOverlapping = false;
                }
            }
        }
        
        // An empty list means every candidate was rejected. The -1 then makes GenerateRoad remove
        // the tail piece.
        if(nextRoadList.Count > 0)
        {
            return toReturn;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Backtracks one piece: the tail is parked and returned to the pool along with its gem or
    /// shield, and lastRoad becomes the previous piece. This lets the next FindARoadID try again
    /// from there.
    /// </summary>
    void RemoveLastRoad()
    {
        lastRoad.transform.position = Vector3.down*68f;
        availableRoads.Add(lastRoad);
        usingRoads.Remove(lastRoad);
        if(lastRoad.theGem != null)
        {
            lastRoad.theGem.transform.position = (Vector3.left + Vector3.down)*86f;
            lastRoad.theGem.isActive = false;
            lastRoad.theGem = null;
        }
        if(lastRoad.theShield != null)
        {
            lastRoad.theShield.transform.position = (Vector3.left + Vector3.down)*128f;
            lastRoad.theShield.isActive = false;
            lastRoad.theShield = null;
        }
        lastRoad = lastRoad.previousRoad;
    }

    /// <summary>
    /// Appends one piece, using FindARoadID when id is negative. It sizes straight pieces randomly,
    /// links the piece to the tail, and then may add an obstacle, or otherwise a shield or gem.
    /// </summary>
    void GenerateRoad(int id)
    {
        int roadID;
        if(id < 0)
        {
            roadID = FindARoadID();
        }
        else
        {
            roadID = id;
        }
        if(roadID == -1)
        {
            RemoveLastRoad();
        }
        else
        {
            GetRoadByID(roadID);
            
            if(currentRoad.roadID == 0 || currentRoad.roadID == 2)
            {
                // Local scale is the desired length divided by 0.74. For example, a length of 1.48
                // gives a scale of 2 on the stretched axis, while the other two axes keep their
                // current values.
                currentRoad.transform.localScale = currentRoad.transform.localScale.x*Vector3.right + 
                Random.Range(minStraightRoadLength, maxStraightRoadLength)/0.74f*Vector3.up + currentRoad.transform.localScale.z*Vector3.forward;
            }
            if(currentRoad.roadID == 1 || currentRoad.roadID == 3)
            {
                currentRoad.transform.localScale = 
                Random.Range(minStraightRoadLength, maxStraightRoadLength)/0.74f*Vector3.right + currentRoad.transform.localScale.y*Vector3.up 
                + currentRoad.transform.localScale.z*Vector3.forward;
            }
            currentRoad.transform.position = lastRoad.nextPosTransform.position;
            currentDirection = currentRoad.nextDirection;
            currentRoad.previousRoad = lastRoad;
            lastRoad = currentRoad;
            // Obstacles are only considered on straight pieces (IDs below 4), once the score
            // reaches scoreToStartSpawnObstacle, and with probability obstacleRate.
            if(SceneManager.score >= scoreToStartSpawnObstacle && currentRoad.roadID < 4 && Random.value < obstacleRate)
            {
                // Obstacles must be at least distanceBetweenObstacle from the previous one. When
                // this check fails, the piece falls through to the shield or gem roll instead.
                if((lastObstaclePos - currentRoad.transform.position).magnitude >= distanceBetweenObstacle)
                {
                    int nextObstacleIndex = Random.Range(0, 100)%currentRoad.obstaclePos.Length;
                    SpawnObstacle(currentRoad.obstaclePos[nextObstacleIndex].position);
                    if(currentRoad.roadID == 0)
                    {
                        // On piece 0 the obstacle turns +90 or -90 degrees about z, depending on
                        // whether its slot is right or left of the piece origin. On other straight
                        // pieces it turns 180 or 0 degrees, depending on whether the slot is above
                        // or below.
                        if(currentRoad.obstaclePos[nextObstacleIndex].position.x > currentRoad.transform.position.x)
                        {
                            currentObstacle.transform.eulerAngles = Vector3.forward*90f;
                        }
                        else
                        {
                            currentObstacle.transform.eulerAngles = Vector3.back*90f;
                        }
                    }
                    else
                    {
                        if(currentRoad.obstaclePos[nextObstacleIndex].position.y > currentRoad.transform.position.y)
                        {
                            currentObstacle.transform.eulerAngles = Vector3.forward*180f;
                        }
                        else
                        {
                            currentObstacle.transform.eulerAngles = Vector3.zero;
                        }
                    }
                    
                    justSpawnObstacle = true;
                }
                else
                {
                    // A shield takes priority over a gem. It needs enough pieces in the run,
                    // enough pieces since the last shield, and a successful shieldRate roll. A
                    // failed shield check counts one more piece toward the next shield.
                    if(roadGenerated >= roadToStartSpawnShield && lastRoadShield >= minRoadCountToSpawnShield && Random.value < shieldRate)
                    {
                        SpawnShield(currentRoad.gemPoses[Random.Range(0, 100)%currentRoad.gemPoses.Length].position);
                        // SpawnShield has already advanced the index, so adding the length minus
                        // 1, modulo the length, recovers the slot just used. For example, with 4
                        // shields and the index now 0, this gives 3.
                        currentRoad.theShield = shields[(currentShieldIndex + shields.Length - 1)%shields.Length];
                    }
                    else
                    {
                        ++lastRoadShield;
                        if(roadGenerated >= roadToStartSpawnGem && Random.value < gemRate)
                        {
                            SpawnGem(currentRoad.gemPoses[Random.Range(0, 100)%currentRoad.gemPoses.Length].position);
                            currentRoad.theGem = gems[(currentGemIndex + gems.Length - 1)%gems.Length];
                        }
                    }
                    justSpawnObstacle = false;
                }
            }
            else
            {
                if(roadGenerated >= roadToStartSpawnShield && lastRoadShield >= minRoadCountToSpawnShield && Random.value < shieldRate)
                {
                    SpawnShield(currentRoad.gemPoses[Random.Range(0, 100)%currentRoad.gemPoses.Length].position);
                    currentRoad.theShield = shields[(currentShieldIndex + shields.Length - 1)%shields.Length];
                }
                else
                {
                    ++lastRoadShield;
                    if(roadGenerated >= roadToStartSpawnGem && Random.value < gemRate)
                    {
                        SpawnGem(currentRoad.gemPoses[Random.Range(0, 100)%currentRoad.gemPoses.Length].position);
                        currentRoad.theGem = gems[(currentGemIndex + gems.Length - 1)%gems.Length];
                    }
                }
                justSpawnObstacle = false;
            }

            
        }
        
    }

    /// <summary>
    /// Takes the first pooled obstacle, or instantiates one. A new obstacle is registered with its
    /// RoadCollider and colored with the theme's background color. The obstacle is then placed, and
    /// its position is recorded for the spacing check.
    /// </summary>
    void SpawnObstacle(Vector3 pos)
    {
        if(availableObstacles.Count > 0)
        {
            currentObstacle = availableObstacles[0];
            usingObstacles.Add(currentObstacle);
            availableObstacles.RemoveAt(0);
        }
        else
        {
            currentObstacle = Instantiate(obstaclePrefab, Vector3.zero, Quaternion.identity);
            usingObstacles.Add(currentObstacle);
            allObstacles.Add(currentObstacle);
            obstacleRoadColliders.Add(currentObstacle.GetComponent<RoadCollider>());
            obstacleRoadColliders[obstacleRoadColliders.Count - 1].spriteRenderer.color = 
                Managers.themeManager.bgColors[ThemeManager.currentTheme];
        }
        if(CharacterManager.protectMode)
        {
            currentObstacle.GetComponent<Collider2D>().isTrigger = false;
        }
        else
        {
            currentObstacle.GetComponent<Collider2D>().isTrigger = true;
        }
        currentObstacle.transform.position = pos;
        lastObstaclePos = pos;
    }

    /// <summary>
    /// Appends a given piece at a fixed length without obstacle or shield rolls, though it may
    /// still add a gem. A length of 0 is passed for pieces other than 0 to 3, whose scale is left
    /// unchanged.
    /// </summary>
    void PutRoadByID(int id, float length)
    {
        GetRoadByID(id);
        if(id == 0 || id == 2)
        {
            currentRoad.transform.localScale = currentRoad.transform.localScale.x*Vector3.right + 
            length/0.74f*Vector3.up + currentRoad.transform.localScale.z*Vector3.forward;
        }
        if(id == 1 || id == 3)
        {
            currentRoad.transform.localScale = 
            length/0.74f*Vector3.right + currentRoad.transform.localScale.y*Vector3.up 
            + currentRoad.transform.localScale.z*Vector3.forward;
        }
        currentRoad.transform.position = lastRoad.nextPosTransform.position;
        currentDirection = currentRoad.nextDirection;
        currentRoad.previousRoad = lastRoad;
        lastRoad = currentRoad;
        if(roadGenerated >= roadToStartSpawnGem && Random.value < gemRate)
        {
            SpawnGem(currentRoad.gemPoses[Random.Range(0, 100)%currentRoad.gemPoses.Length].position);
            currentRoad.theGem = gems[(currentGemIndex + gems.Length - 1)%gems.Length];
        }
    }


    /// <summary>
    /// Builds a closed loop of fixed pieces: an entry straight, then three corner segments joined
    /// by straights, then a closing piece and an exit straight. The over road is placed at the
    /// entry point.
    /// </summary>
    void GenerateRoundRoad(bool right)
    {
        roundRoadSpawned = true;
        float verticalLength = Random.Range(minRoundRoadSize, maxRoundRoadSize);
        float horizontalLength = Random.Range(minRoundRoadSize, maxRoundRoadSize);
        int[] firstSegment;
        int[] secondSegment;
        int[] thirdSegment;
        if(right)
        {
            firstSegment = upRightSegments;
            secondSegment = rightDownSegments;
            thirdSegment = downLeftSegments;
        }
        else
        {
            firstSegment = upLeftSegments;
            secondSegment = leftDownSegments;
            thirdSegment = downRightSegments;
        }
        // Each corner is drawn at random from its configured list, using the same modulo pick as
        // FindARoadID.
        int firstSegID = firstSegment[Random.Range(0, 100)%firstSegment.Length];
        int secondSegID = secondSegment[Random.Range(0, 100)%secondSegment.Length];
        int thirdSegID = thirdSegment[Random.Range(0, 100)%thirdSegment.Length];
        // Each side's random length is extended by the corner offsets read from the prefabs'
        // nextPosTransform. The straights computed below then subtract the corners' share, so that
        // opposite sides span matching extents.
        horizontalLength += roadScaleFactor*(Mathf.Abs(roadPrefabs[firstSegID].nextPosTransform.localPosition.x) 
                        + Mathf.Max(Mathf.Abs(roadPrefabs[secondSegID].nextPosTransform.localPosition.x), 
                        Mathf.Abs(roadPrefabs[thirdSegID].nextPosTransform.localPosition.x)));
        verticalLength += roadScaleFactor*Mathf.Abs(roadPrefabs[thirdSegID].nextPosTransform.localPosition.y) 
                        + Mathf.Max(Mathf.Abs(roadPrefabs[firstSegID].nextPosTransform.localPosition.y), 
                        Mathf.Abs(roadPrefabs[secondSegID].nextPosTransform.localPosition.y));
        float start1Length = verticalLength - Mathf.Abs(roadPrefabs[firstSegID].nextPosTransform.localPosition.y)*roadScaleFactor;
        float middle1Length = horizontalLength - (Mathf.Abs(roadPrefabs[firstSegID].nextPosTransform.localPosition.x) 
                            + Mathf.Abs(roadPrefabs[secondSegID].nextPosTransform.localPosition.x))*roadScaleFactor;
        float middle2Length = verticalLength - (Mathf.Abs(roadPrefabs[secondSegID].nextPosTransform.localPosition.y) 
                            + Mathf.Abs(roadPrefabs[thirdSegID].nextPosTransform.localPosition.y))*roadScaleFactor;
        float end2Length = horizontalLength - Mathf.Abs(roadPrefabs[thirdSegID].nextPosTransform.localPosition.x)*roadScaleFactor 
                        + startRoundLength + 0.37f;
        // The first straight ends at the loop's entry point. The over road and lastOverRoadPos are
        // set there, and that position is the reference for Update's gap check.
        PutRoadByID(0, startRoundLength);
        overRoads[currentOverRoadID].transform.position = currentRoad.nextPosTransform.position;
        overRoads[currentOverRoadID].isActive = true;
        lastOverRoadPos = currentRoad.nextPosTransform.position;
        if(right)
        {
            // For a rightward loop the over road's x scale is made positive by subtracting twice
            // its value. The left branch makes it negative the same way.
            if(overRoads[currentOverRoadID].transform.localScale.x < 0)
            {
                overRoads[currentOverRoadID].transform.localScale = overRoads[currentOverRoadID].transform.localScale + Vector3.left*2f*overRoads[currentOverRoadID].transform.localScale.x;
            }
            PutRoadByID(0, start1Length);
            PutRoadByID(firstSegID, 0);
            PutRoadByID(1, middle1Length);
            PutRoadByID(secondSegID, 0);
            PutRoadByID(2, middle2Length);
            PutRoadByID(thirdSegID, 0);
            PutRoadByID(3, end2Length);
            // The closing piece is picked with odds of about 0.33, 0.335 and 0.335, because the
            // second roll applies to the remaining 0.67 of cases.
            if(Random.value < 0.33f)
            {
                PutRoadByID(10, 0);
            }
            else if(Random.value < 0.5f)
            {
                PutRoadByID(18, 0);
            }
            else
            {
                PutRoadByID(26, 0);
            }
            PutRoadByID(0, start1Length + startRoundLength);
        }
        else
        {
            if(overRoads[currentOverRoadID].transform.localScale.x > 0)
            {
                overRoads[currentOverRoadID].transform.localScale = overRoads[currentOverRoadID].transform.localScale + Vector3.left*2f*overRoads[currentOverRoadID].transform.localScale.x;
            }
            PutRoadByID(0, start1Length);
            PutRoadByID(firstSegID, 0);
            PutRoadByID(3, middle1Length);
            PutRoadByID(secondSegID, 0);
            PutRoadByID(2, middle2Length);
            PutRoadByID(thirdSegID, 0);
            PutRoadByID(1, end2Length);
            if(Random.value < 0.33f)
            {
                PutRoadByID(6, 0);
            }
            else if(Random.value < 0.5f)
            {
                PutRoadByID(14, 0);
            }
            else
            {
                PutRoadByID(22, 0);
            }
            PutRoadByID(0, start1Length + startRoundLength);
        }
        
        
        // Over roads are reused round-robin, so the next loop takes the next one.
        currentOverRoadID = (currentOverRoadID + 1)%overRoads.Length;
    }

}
