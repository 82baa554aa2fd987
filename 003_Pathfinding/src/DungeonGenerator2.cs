/*
 * Builds a dungeon by repeatedly expanding template slots, starting from one initial slot: each
 * slot rolls its probability, picks a random template whose tags pass the slot's filters, and
 * instantiates that template's content, whose own slots are queued in turn. Rooms created along
 * the way record their door hot spots (rounded world points) and their four wall edges. Rooms that
 * share a hot spot become adjacent, depth is propagated from the start room, and a random
 * connected subset of rooms is kept while the rest are destroyed. Wall edges are then merged per
 * line, door gaps are cut out of them, and doors and light blockers are instantiated. In play mode
 * the container is then scaled and rooms initialised, and an A* scan is started whose completion
 * handler opens the start room, marks the dungeon static and raises OnGenerationComplete.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Cyrotor;


public class DungeonGenerator2 : SingletonMonoBehaviour
{
	#region Additional delegates and classes
	/// <summary>
	/// Raised only at the end of the post-scan handler, so a generation run outside play mode never
	/// raises it.
	/// </summary>
	public delegate void GenerationCompleteHandler();
	public GenerationCompleteHandler OnGenerationComplete;
	#endregion


	#region Attributes
	/// <summary>
	/// Set from the current Unity random seed by GenerateNewDungeon or from a stored value by
	/// GenerateSavedDungeon, then fed into UnityEngine.Random before each generation, so the same
	/// seed and templates drive the same sequence of random picks.
	/// </summary>
	public int Seed { get { return randomSeed; } }
	// Configuration
	[SerializeField] private int randomSeed;
	/// <summary>
	/// These two lists reach only the initial slot; child slots keep their own non-recursive tags.
	/// </summary>
	[SerializeField] private TemplateTag[] mandatoryTags;
	[SerializeField] private TemplateTag[] forbiddenTags;
	/// <summary>
	/// Copied to the initial slot and appended to every descendant slot's own recursive lists. In
	/// play mode the mandatory list gets a Level tag and the field itself is overwritten, so the
	/// change persists into later generations.
	/// </summary>
	[SerializeField] private TemplateTag[] recursiveMandatoryTags;
	[SerializeField] private TemplateTag[] recursiveForbiddenTags;

	// Dependancies
	[SerializeField] private Transform templateDBContainerTfm;
	/// <summary>
	/// Instantiated under templateDBContainerTfm on each generation so their Template components
	/// join the database; the instances are tracked and destroyed by Clear.
	/// </summary>
	[SerializeField] private GameObject[] additionalTemplatesPfb;
	[SerializeField] private Transform testGenerationContainerTfm;
	/// <summary>
	/// Target number of kept rooms outside play mode; in play mode the level config's range
	/// replaces it.
	/// </summary>
	[SerializeField] private int debugMaxRoomCount;

	/// <summary>
	/// Must match the Type of at least one Template, otherwise the first slot produces nothing.
	/// </summary>
	[SerializeField] private string initSlotType;
	[SerializeField] private GameObject slotPfb;
	[SerializeField] private GameObject doorPfb;
	[SerializeField] private GameObject doorStepPfb;
	[SerializeField] private GameObject heroPfb;
	/// <summary>
	/// Stretched along its local x axis to the length of each merged wall segment.
	/// </summary>
	[SerializeField] private GameObject lightBlockerPfb;

	// Internal attributes
	private List<GameObject> additionalTemplatesGO = new List<GameObject>();
	/// <summary>
	/// Only assigned in play mode; the edit-mode path never reads it.
	/// </summary>
	private Dungeon dungeon;
	private List<Room> dungeonRooms = new List<Room>();
	private Room dungeonStartRoom;
	/// <summary>
	/// Read by both the edit-mode log and the post-scan log, so the play-mode time includes the
	/// pathfinding scan.
	/// </summary>
	private float generationStartTime;
	#endregion



	#region Rooms generation functions
	/// <summary>
	/// Empties the active container and the extra template instances so a new generation starts
	/// from nothing.
	/// </summary>
	public void Clear()
	{
		// Play mode uses the Dungeon's static container; the editor uses the test container.
		Transform staticContainerTfm=(Application.isPlaying?SingletonManager.Get<Dungeon>().StaticContainer:testGenerationContainerTfm);
		// Static flags are turned off first because the play-mode path marks the whole container
		// static after generation.
		staticContainerTfm.gameObject.SetStaticRecursively(false);
		Transform[] childTfms = staticContainerTfm.GetChildren();
		for (int i = 0; i < childTfms.Length; i++) { DestroyImmediate(childTfms[i].gameObject); }
		foreach (GameObject additionalTemplate in additionalTemplatesGO) { DestroyImmediate(additionalTemplate); }
		additionalTemplatesGO.Clear();
		// Undoes the container scale applied at the end of a play-mode generation, so positions
		// computed next are unscaled.
		staticContainerTfm.localScale=Vector3.one;
	}
	
	/// <summary>
	/// Reuses the stored seed but always with level 0, which in play mode writes a "Level0" tag.
	/// </summary>
	public void GenerateSameDungeon()
	{
		GenerateDungeon(0);
	}

	public void GenerateNewDungeon(int level)
	{
		// Captures the generator's current seed so Seed can later rebuild this layout.
		randomSeed=UnityEngine.Random.seed;
		GenerateDungeon(level);
	}

	public void GenerateSavedDungeon(int randomSeed,int level)
	{
		this.randomSeed=randomSeed;
		GenerateDungeon(level);
	}
	
	/// <summary>
	/// Runs the whole generation synchronously; in play mode the last step starts a pathfinding
	/// scan and the rest finishes in GenerateDungeonPostPathfindingScan.
	/// </summary>
	private void GenerateDungeon(int level)
	{
		// Chrono
		this.generationStartTime=Time.realtimeSinceStartup;
		
		// Configure the random generator
		UnityEngine.Random.seed=randomSeed;

		// Get the container
		Transform staticContainerTfm=(Application.isPlaying?SingletonManager.Get<Dungeon>().StaticContainer:testGenerationContainerTfm);

		// Reset the start room
		this.dungeonStartRoom=null;

		// Get the templateManager instance
		TemplateManager templateManager=TemplateManager.GetTemplateManager();

		// Cache the size of a classic tile
		Vector3 tileSize;
		// Example: level 2 builds "Level2"; an existing Level-category tag in the recursive
		// mandatory list has its value replaced, otherwise a new one is appended, so only
		// templates tagged for that level can be chosen anywhere in the tree.
		if (Application.isPlaying)
		{
			this.dungeon=SingletonManager.Get<Dungeon>();
			tileSize=this.dungeon.GetTileSize();
			string levelTag="Level"+level;
			List<TemplateTag> recursiveMandatoryTagsList=recursiveMandatoryTags.ToList();
			int levelTagIndex=recursiveMandatoryTagsList.FindIndex((TemplateTag tag)=>tag.Category==TemplateTagCategory.Level);
			if (levelTagIndex>=0) { recursiveMandatoryTagsList[levelTagIndex].Value=levelTag; }
			else { recursiveMandatoryTagsList.Add(new TemplateTag(TemplateTagCategory.Level,levelTag)); }
			this.recursiveMandatoryTags=recursiveMandatoryTagsList.ToArray();
		}
		else
		{
			// Fixed tile size used to size door gaps when no Dungeon is available.
			tileSize=32*Vector3.one;
		}

		// Clear the container
		Clear();

		// Reference the templates
		templateDBContainerTfm.gameObject.SetActive(true);
		GameObject additionalTemplateGO;
		foreach (GameObject additionalTemplatePfb in additionalTemplatesPfb)
		{
			additionalTemplateGO=(GameObject)Instantiate(additionalTemplatePfb,templateDBContainerTfm.position,templateDBContainerTfm.rotation);
			additionalTemplateGO.transform.parent=templateDBContainerTfm;
			additionalTemplatesGO.Add(additionalTemplateGO);
		}
		// Collected after the database container is activated and the extra templates are parented
		// to it, so both sources are included.
		Template[] templates=templateDBContainerTfm.GetComponentsInChildren<Template>();
		// Groups templates by Type so each slot only searches templates of its own type.
		Dictionary<string,List<Template>> templatesDico=new Dictionary<string,List<Template>>();
		foreach (Template template in templates)
		{
			if (!templatesDico.ContainsKey(template.Type)) { templatesDico.Add(template.Type,new List<Template>()); }
			templatesDico[template.Type].Add(template);
		}

		// Create the first slot
		List<TemplateSlot> currentSlots=new List<TemplateSlot>();
		// Keyed by rounded world position; each entry lists every room that exposes a door at that
		// point, and two entries at one key mean a connection.
		Dictionary<Vector3,List<RoomTagCouple>> doorHotSpots=new Dictionary<Vector3,List<RoomTagCouple>>();
		// The initial slot sits at the container origin with unit local scale, so every descendant
		// inherits that frame.
		GameObject initSlotGO=(GameObject)Instantiate(this.slotPfb,staticContainerTfm.position,staticContainerTfm.rotation);
		initSlotGO.transform.parent=staticContainerTfm;
		initSlotGO.transform.localScale=Vector3.one;
		TemplateSlot initSlot=initSlotGO.GetComponent<TemplateSlot>();
		initSlot.Type=this.initSlotType;
		initSlot.MandatoryTags=this.mandatoryTags;
		initSlot.ForbiddenTags=this.forbiddenTags;
		initSlot.RecursiveMandatoryTags=this.recursiveMandatoryTags;
		initSlot.RecursiveForbiddenTags=this.recursiveForbiddenTags;
		currentSlots.Add(initSlot);

		// Populate the container with templates
		dungeonRooms=new List<Room>();
		TemplateSlot currentSlot;
		// Keyed by the z of an edge running along x; each Vector2 is the (start, end) x range of
		// that edge.
		Dictionary<float,List<Vector2>> blockersOrdinate=new Dictionary<float,List<Vector2>>();
		// Keyed by the x of an edge running along z; each Vector2 is the (start, end) z range.
		Dictionary<float,List<Vector2>> blockersAbscissa=new Dictionary<float,List<Vector2>>();
		// Kept so a discarded room's four edges can be recomputed and removed later.
		Dictionary<Room,Vector3> roomSizes=new Dictionary<Room,Vector3>();
		// Slots are taken from the front while children are appended to the back. A slot expands
		// only when Random.value falls below its Probability, so a probability of 0 never expands.
		while (currentSlots.Count>0)
		{
			// Pick a slot
			currentSlot=currentSlots.PullAt(0);

			// Check the tile probability
			if (UnityEngine.Random.value<currentSlot.Probability)
			{
				// Get a list of usable templates
				List<Template> usableTemplates=new List<Template>();
				// A missing type leaves the usable list empty, and the check below then skips the
				// slot.
				if (!templatesDico.ContainsKey(currentSlot.Type)) { Diagnostics.LogError("Enable to find template of type \""+currentSlot.Type+"\"!"); }
				else
				{
				    foreach (Template template in templatesDico[currentSlot.Type])
				    {
				        // A template is kept only if every mandatory and recursive mandatory tag
				        // matches its tags and no forbidden or recursive forbidden tag does; empty
				        // arrays impose nothing.
				        bool isUsable=true;

				        // Check each mandatory tag
				        foreach (TemplateTag mandatoryTag in currentSlot.MandatoryTags)
				        {
				            if (!mandatoryTag.AreTagsMatchingMe(template.Tags)) { isUsable=false; break; }
				        }
				        if (!isUsable) { continue; }

				        // Check each forbidden tag
				        foreach (TemplateTag forbiddenTag in currentSlot.ForbiddenTags)
				        {
				            if (forbiddenTag.AreTagsMatchingMe(template.Tags)) { isUsable=false; break; }
				        }
				        if (!isUsable) { continue; }

				        // Check each recursive mandatory tag
				        foreach (TemplateTag mandatoryTag in currentSlot.RecursiveMandatoryTags)
				        {
				            if (!mandatoryTag.AreTagsMatchingMe(template.Tags)) { isUsable=false; break; }
				        }
				        if (!isUsable) { continue; }

				        // Check each recursive forbidden tag
				        foreach (TemplateTag forbiddenTag in currentSlot.RecursiveForbiddenTags)
				        {
				            if (forbiddenTag.AreTagsMatchingMe(template.Tags)) { isUsable=false; break; }
				        }
				        if (!isUsable) { continue; }

				        // The tile is usable!
				        usableTemplates.Add(template);
				    }
				}
				// The slot is skipped with no content instantiated.
				if (usableTemplates.Count<1) { Diagnostics.LogError("Enable to find valid template for "+currentSlot.name+" slot!"); continue; }

				// Pick a random template to instantiate
				Template randomTemplate=usableTemplates.GetRandom();
				// Content takes the slot's pose and becomes the slot's sibling, so it stays in
				// place after the slot is destroyed.
				GameObject randomContent=(GameObject)Instantiate(randomTemplate.GetContent(),currentSlot.transform.position,currentSlot.transform.rotation);
				// Prefixes the name of the template's parent in the database, which makes the
				// source visible in the hierarchy.
				randomContent.name=randomTemplate.transform.parent.name+"_"+randomContent.name;
				randomContent.transform.parent=currentSlot.transform.parent;
				randomContent.transform.localScale=currentSlot.transform.localScale;

				// Instantiate parent specific prefab
				TemplateTypeData templateData=templateManager.GetTemplateTypeData(randomTemplate.Type);
				// Only this wrapper path can create a Room, so content without a specific prefab
				// never takes part in adjacency, depth or room selection.
				if (templateData.SpecificPfb!=null)
				{
					GameObject specificTemplateGO=(GameObject)Instantiate(templateData.SpecificPfb,currentSlot.transform.position,currentSlot.transform.rotation);
					randomContent.transform.parent=specificTemplateGO.transform;
					randomContent.name="Content_"+randomContent.name;
					specificTemplateGO.name=randomTemplate.transform.parent.name+"_"+specificTemplateGO.name;
					specificTemplateGO.transform.parent=currentSlot.transform.parent;
					Room specificRoom=specificTemplateGO.GetComponent<Room>();
					if (specificRoom!=null)
					{
						// In edit mode the depth starts at -1, the value the hole check after
						// propagation treats as unreached.
						if (!Application.isPlaying) { specificRoom.Depth=-1; }
						this.dungeonRooms.Add(specificRoom);
						roomSizes[specificRoom]=templateData.Size;
						// If several templates carry the StartRoom tag, an error is logged and the
						// last one processed becomes the start room.
						if (randomTemplate.Tags.Any((TemplateTag tag)=>tag.Value=="StartRoom"))
						{
							if (this.dungeonStartRoom!=null) { Diagnostics.LogError("Several start room detected!"); }
							specificRoom.name="StartRoom_"+specificRoom.name;
							specificRoom.IsStartRoom=true;
							specificRoom.Depth=0;
							this.dungeonStartRoom=specificRoom;
						}
						Vector3 hotSpotAbsPos;
						foreach (TemplateHotSpot hotSpot in templateData.HotSpots)
						{
						    // Only hot spots whose AutoTag begins with "Door" and that the chosen
						    // template enables through a matching Door-category tag become door
						    // candidates.
						    if(!hotSpot.AutoTag.StartsWith("Door")) { continue; }
                            if (!randomTemplate.Tags.Any((TemplateTag t)=>t.Category==TemplateTagCategory.Door && t.Value==hotSpot.AutoTag)) { continue; }
						    // The relative position is scaled by the slot's world scale, giving
						    // the hot spot's world position.
						    hotSpotAbsPos=currentSlot.transform.position+Vector3.Scale(hotSpot.RelPosition,currentSlot.transform.lossyScale);
						    // Rounding to whole units lets two neighbouring rooms produce the same
						    // key despite float error; for example 15.9999 and 16.0001 both become
						    // 16.
						    hotSpotAbsPos=new Vector3(Mathf.Round(hotSpotAbsPos.x),Mathf.Round(hotSpotAbsPos.y),Mathf.Round(hotSpotAbsPos.z));
						    if (!doorHotSpots.ContainsKey(hotSpotAbsPos)) { doorHotSpots.Add(hotSpotAbsPos,new List<RoomTagCouple>()); }
						    doorHotSpots[hotSpotAbsPos].Add(new RoomTagCouple(specificRoom,hotSpot.AutoTag));
						}
						// BoxCollider size is in local units, hence the division by local scale.
						// Example: Size (64,10,32) at scale 1 gives a collider of (57.6,10,28.8)
						// centred at y=5.
						BoxCollider specificRoomCollider=specificRoom.GetComponent<BoxCollider>();
						specificRoomCollider.size=templateData.Size.DivideBy(specificRoom.transform.localScale)
							.MultiplyBy(new Vector3(0.9f,1f,0.9f)); // avoid contact with the adjacent room for BC
						specificRoomCollider.center=(specificRoomCollider.size.y/2f)*Vector3.up; // make object anchor at ground level
						// Example: a room at x=0, z=0 with size 64 by 32 adds (-16,16) under
						// abscissa keys -32 and 32, and (-32,32) under ordinate keys -16 and 16. A
						// wall shared by two rooms lands on the same key twice.
						if (!blockersAbscissa.ContainsKey(specificRoom.transform.position.x-templateData.Size.x/2)) { blockersAbscissa.Add(specificRoom.transform.position.x-templateData.Size.x/2,new List<Vector2>()); }
						blockersAbscissa[specificRoom.transform.position.x-templateData.Size.x/2].Add(new Vector2(specificRoom.transform.position.z-templateData.Size.z/2,specificRoom.transform.position.z+templateData.Size.z/2));
						if (!blockersAbscissa.ContainsKey(specificRoom.transform.position.x+templateData.Size.x/2)) { blockersAbscissa.Add(specificRoom.transform.position.x+templateData.Size.x/2,new List<Vector2>()); }
						blockersAbscissa[specificRoom.transform.position.x+templateData.Size.x/2].Add(new Vector2(specificRoom.transform.position.z-templateData.Size.z/2,specificRoom.transform.position.z+templateData.Size.z/2));
						if (!blockersOrdinate.ContainsKey(specificRoom.transform.position.z-templateData.Size.z/2)) { blockersOrdinate.Add(specificRoom.transform.position.z-templateData.Size.z/2,new List<Vector2>()); }
						blockersOrdinate[specificRoom.transform.position.z-templateData.Size.z/2].Add(new Vector2(specificRoom.transform.position.x-templateData.Size.x/2,specificRoom.transform.position.x+templateData.Size.x/2));
						if (!blockersOrdinate.ContainsKey(specificRoom.transform.position.z+templateData.Size.z/2)) { blockersOrdinate.Add(specificRoom.transform.position.z+templateData.Size.z/2,new List<Vector2>()); }
						blockersOrdinate[specificRoom.transform.position.z+templateData.Size.z/2].Add(new Vector2(specificRoom.transform.position.x-templateData.Size.x/2,specificRoom.transform.position.x+templateData.Size.x/2));
					}
				}

				// Populate children slots
				TemplateSlot[] childSlots=randomContent.GetComponentsInChildren<TemplateSlot>();
                // Each child keeps its own recursive tags first and gains the parent's after them,
                // so constraints accumulate down the tree.
                if (currentSlot.RecursiveMandatoryTags.Length>0 || currentSlot.RecursiveForbiddenTags.Length>0)
                {
                    foreach (TemplateSlot childSlot in childSlots)
                    {
                        if (currentSlot.RecursiveMandatoryTags.Length>0)
                        {
                            List<TemplateTag> recursiveMandatoryTagsList=new List<TemplateTag>(childSlot.RecursiveMandatoryTags);
                            recursiveMandatoryTagsList.AddRange(currentSlot.RecursiveMandatoryTags);
                            childSlot.RecursiveMandatoryTags=recursiveMandatoryTagsList.ToArray();
                        }
                        if (currentSlot.RecursiveForbiddenTags.Length>0)
                        {
                            List<TemplateTag> recursiveForbiddenTagsList=new List<TemplateTag>(childSlot.RecursiveForbiddenTags);
                            recursiveForbiddenTagsList.AddRange(currentSlot.RecursiveForbiddenTags);
                            childSlot.RecursiveForbiddenTags=recursiveForbiddenTagsList.ToArray();
                        }
                    }
                }
				// Children join the queue after every slot already waiting; the processed slot is
				// then destroyed.
				currentSlots.AddRange(childSlots);
				DestroyImmediate(currentSlot.gameObject);
			}
			else
			{
		        // A failed probability roll destroys the slot, so nothing grows from it.
		        DestroyImmediate(currentSlot.gameObject);
			}
		}

		// Add adjacent rooms to doors
		foreach (Vector3 hotSpotPos in doorHotSpots.Keys)
		{
		    // A hot spot used by one room only is a door that leads nowhere and adds no adjacency.
		    if (doorHotSpots[hotSpotPos].Count==1)
		    {
		        continue;
		    }
		    // Only the first two rooms at a point are linked, in both directions.
		    Room roomA=doorHotSpots[hotSpotPos][0].Room;
		    Room roomB=doorHotSpots[hotSpotPos][1].Room;
		    if (roomA.AdjacentRooms==null) { roomA.AdjacentRooms=new List<Room>(); }
		    roomA.AdjacentRooms.Add(roomB);
		    if (roomB.AdjacentRooms==null) { roomB.AdjacentRooms=new List<Room>(); }
		    roomB.AdjacentRooms.Add(roomA);
		}

        // Propagate depth
        if (this.dungeonStartRoom==null) { Diagnostics.LogError("No start room found!"); }
        else { this.dungeonStartRoom.PropagateDepth(); }
		// Rooms still at a negative depth after propagation were not reached from the start room
		// through adjacency.
		foreach (Room room in this.dungeonRooms)
        {
            if (room.Depth<0) { Diagnostics.LogError("Hole detected! ("+room.GetScenePath()+" depth="+room.Depth+")"); }
        }

        // Pick the needed rooms
        int roomCount=debugMaxRoomCount;
        // Random.Range with integers excludes the maximum, hence the +1. Example: min 5, max 8
        // picks from 5 to 8.
        if (Application.isPlaying)
        {
            DungeonLevelConfig levelConfig=this.dungeon.GetLevelConfig();
            roomCount=UnityEngine.Random.Range(levelConfig.RoomMinCount,levelConfig.RoomMaxCount+1);
        }
        // The shortfall is logged and generation continues, keeping as many rooms as the growth
        // below reaches.
        if (roomCount>dungeonRooms.Count) { Diagnostics.LogError("Not enough rooms generated ("+dungeonRooms.Count+", "+roomCount+" needed)"); }
        // Grows a connected set outward from the start room: eligibleRooms is the frontier of
        // unchosen neighbours, and each pick adds that room's neighbours that are not yet chosen
        // or queued.
        List<Room> finalDungeonRooms=new List<Room>();
        finalDungeonRooms.Add(dungeonStartRoom);
        List<Room> eligibleRooms=new List<Room>(dungeonStartRoom.AdjacentRooms);
        // Stops when the target count is reached or the frontier runs out.
        while (finalDungeonRooms.Count<roomCount)
        {
            if (eligibleRooms.Count<1) { Diagnostics.LogError("No more elligible rooms! :("); break; }
            Room newRoom=eligibleRooms.PullRandom();
            finalDungeonRooms.Add(newRoom);
            foreach (Room adjacentRoom in newRoom.AdjacentRooms)
            {
                if (!finalDungeonRooms.Contains(adjacentRoom) && !eligibleRooms.Contains(adjacentRoom)) { eligibleRooms.Add(adjacentRoom); }
            }
        }

        // Destroy rooms
        foreach (Room room in this.dungeonRooms)
        {
            // Discarded rooms are removed from their neighbours' lists and their four wall edges
            // are taken out of the blocker maps before the object is destroyed.
            if (finalDungeonRooms.Contains(room)) { continue; }
            foreach (Room adjacentRoom in room.AdjacentRooms) { adjacentRoom.AdjacentRooms.Remove(room); }
            Vector3 roomSize=roomSizes[room];
            Vector3 roomPos=room.transform.position;
            // Edges are recomputed with the same arithmetic used when they were added, so
            // List.Remove finds an equal Vector2.
            RemoveLightBlocker(blockersAbscissa,roomPos.x-roomSize.x/2,new Vector2(roomPos.z-roomSize.z/2,roomPos.z+roomSize.z/2));
            RemoveLightBlocker(blockersAbscissa,roomPos.x+roomSize.x/2,new Vector2(roomPos.z-roomSize.z/2,roomPos.z+roomSize.z/2));
            RemoveLightBlocker(blockersOrdinate,roomPos.z-roomSize.z/2,new Vector2(roomPos.x-roomSize.x/2,roomPos.x+roomSize.x/2));
            RemoveLightBlocker(blockersOrdinate,roomPos.z+roomSize.z/2,new Vector2(roomPos.x-roomSize.x/2,roomPos.x+roomSize.x/2));
            DestroyImmediate(room.gameObject);
        }
        // From here on, dungeonRooms holds only the kept rooms, which the scaling and post-scan
        // steps rely on.
        dungeonRooms=finalDungeonRooms;

        // Instantiate new blockers
		Dictionary<float,List<Vector2>> mergedBlockersAbscissa=GetMergedLightBlockers(blockersOrdinate);
		Dictionary<float,List<Vector2>> mergedBlockersOrdinate=GetMergedLightBlockers(blockersAbscissa);

		// Instantiate new doors
		foreach (Vector3 hotSpotPos in doorHotSpots.Keys)
		{
		    // Doors are only built where the earlier pass found a connection.
		    if (doorHotSpots[hotSpotPos].Count==1) { continue; }
		    RoomTagCouple roomTagCoupleA=doorHotSpots[hotSpotPos][0];
		    RoomTagCouple roomTagCoupleB=doorHotSpots[hotSpotPos][1];
		    Room roomA=roomTagCoupleA.Room;
		    Room roomB=roomTagCoupleB.Room;
		    // Destroyed Unity objects compare equal to null, so hot spots that belonged to
		    // discarded rooms are skipped here.
		    if (roomA==null || roomB==null) { continue; }
		    // Compute the door transform infos
		    Vector3 diffVector=roomB.transform.position-roomA.transform.position;
		    Vector3 doorDir=Vector3.right;
		    Vector3 doorDirOffset=Vector3.zero;
		    // Example: roomB 64 units along +x of roomA gives diff (64,0,0), so the door is
		    // rotated +90 degrees about y and doorDir becomes forward; a mainly-z offset leaves
		    // rotation zero and doorDir right.
		    bool opening_X=Mathf.Abs(diffVector.x)>Mathf.Abs(diffVector.z);
		    if (opening_X) { doorDirOffset=Mathf.Sign(diffVector.x)*90*Vector3.up; doorDir=Vector3.forward; }
		    // Instantiate the sep and the associated door
		    GameObject doorStepGO=(GameObject)Instantiate(this.doorStepPfb,hotSpotPos,Quaternion.Euler(doorDirOffset));
		    doorStepGO.transform.parent=staticContainerTfm;
		    DoorStep doorStep=doorStepGO.GetComponent<DoorStep>();
		    GameObject doorGO=(GameObject)Instantiate(this.doorPfb,hotSpotPos,Quaternion.Euler(doorDirOffset));
		    AddDynamicElementForScaling(doorGO.transform);
		    Door door=doorGO.GetComponent<Door>();
		    door.Init(roomA,roomB,doorDir,doorStep);
		    // Delete hot spots in rooms
		    DoorPlug[] hotSpots=roomA.GetComponentsInChildren<DoorPlug>();
		    // Removes only the first plug in each room whose DoorTag matches the hot spot's tag,
		    // opening that one doorway.
		    foreach (DoorPlug currentHotSpot in hotSpots)
		    {
		        if (currentHotSpot.DoorTag==roomTagCoupleA.Tag) { DestroyImmediate(currentHotSpot.gameObject); break; }
		    }
		    hotSpots=roomB.GetComponentsInChildren<DoorPlug>();
		    foreach (DoorPlug currentHotSpot in hotSpots)
		    {
		        if (currentHotSpot.DoorTag==roomTagCoupleB.Tag) { DestroyImmediate(currentHotSpot.gameObject); break; }
		    }
		    // Remove any overlapping light on doors
		    List<Vector2> blockersCollection=(opening_X?mergedBlockersOrdinate[hotSpotPos.x]:mergedBlockersAbscissa[hotSpotPos.z]);
		    // The gap is one tile wide and centred on the hot spot. Example: z=16 with 32-unit
		    // tiles gives (0,32).
		    Vector2 overlappingSectionSummary=(opening_X?new Vector2(hotSpotPos.z-tileSize.z/2,hotSpotPos.z+tileSize.z/2):new Vector2(hotSpotPos.x-tileSize.x/2,hotSpotPos.x+tileSize.x/2));
		    for (int i=0;i<blockersCollection.Count;i++)
		    {
		        // If the gap starts inside a segment, the segment is cut at the gap start and any
		        // part after the gap is appended as a new segment; otherwise, if only the gap end
		        // falls inside, the segment's start moves to the gap end. Only the first
		        // overlapping segment is cut. Example: (-32,64) with gap (0,32) becomes (-32,0)
		        // and (32,64).
		        if (overlappingSectionSummary.x>=blockersCollection[i].x && overlappingSectionSummary.x<=blockersCollection[i].y)
		        {
		            if (overlappingSectionSummary.y<=blockersCollection[i].y) { blockersCollection.Add(new Vector2(overlappingSectionSummary.y,blockersCollection[i].y)); }
		            blockersCollection[i]=new Vector2(blockersCollection[i].x,overlappingSectionSummary.x);
		            break;
		        }
		        else if (overlappingSectionSummary.y>=blockersCollection[i].x && overlappingSectionSummary.y<=blockersCollection[i].y) { blockersCollection[i]=new Vector2(overlappingSectionSummary.y,blockersCollection[i].y); break; }
		    }
		}
		// Instantiate the finale blockers
		foreach (KeyValuePair<float,List<Vector2>> keyValuePair in mergedBlockersAbscissa)
		{
		    foreach (Vector2 valueVector in keyValuePair.Value)
		    {
		        // Each segment becomes one blocker at its midpoint on the wall line. Example:
		        // (-32,0) at key 16 is placed at x=-16, z=16.
		        GameObject blockerGO=(GameObject)Instantiate(this.lightBlockerPfb,new Vector3((valueVector.x+valueVector.y)/2,0,keyValuePair.Key),Quaternion.Euler(180*Vector3.up));
				blockerGO.transform.parent=staticContainerTfm;
		        // Adds the difference between the segment length and the current x scale, which
		        // sets the x scale to exactly the segment length.
		        blockerGO.transform.localScale+=((valueVector.y-valueVector.x)-blockerGO.transform.localScale.x)*Vector3.right;
		        blockerGO.name+="_H_"+keyValuePair.Key+"_"+valueVector.x+"_"+valueVector.y;
		    }
		}
		foreach (KeyValuePair<float,List<Vector2>> keyValuePair in mergedBlockersOrdinate)
		{
		    foreach (Vector2 valueVector in keyValuePair.Value)
		    {
		        // Same as the horizontal pass, with the wall at x = key and the blocker turned 90
		        // degrees.
		        GameObject blockerGO=(GameObject)Instantiate(this.lightBlockerPfb,new Vector3(keyValuePair.Key,0,(valueVector.x+valueVector.y)/2),Quaternion.Euler(90*Vector3.up));
				blockerGO.transform.parent=staticContainerTfm;
		        blockerGO.transform.localScale+=((valueVector.y-valueVector.x)-blockerGO.transform.localScale.x)*Vector3.right;
		        blockerGO.name+="_V_"+keyValuePair.Key+"_"+valueVector.x+"_"+valueVector.y;
		    }
		}

		// Finalize
		if (!Application.isPlaying)
		{
			// Outside play mode generation ends here, with no scaling, no room initialisation, no
			// pathfinding scan and no completion event.
			Diagnostics.LogWarning("Dungeon generated in "+(Time.realtimeSinceStartup-generationStartTime)+" seconds (seed="+randomSeed+"/"+UnityEngine.Random.seed+")");
			return;
		}
		// The container scale is applied only after every position above was computed in unscaled
		// space.
		staticContainerTfm.localScale=dungeon.ContainerScale;
		RoomLight[] roomLights=staticContainerTfm.GetComponentsInChildren<RoomLight>();
		foreach (RoomLight currentLight in roomLights)
		{
			// Dividing the light's world height and y scale by the container's y scale undoes the
			// vertical scaling for room lights.
			currentLight.transform.position=new Vector3(currentLight.transform.position.x,currentLight.transform.position.y/dungeon.ContainerScale.y,currentLight.transform.position.z);
			currentLight.transform.localScale=new Vector3(currentLight.transform.localScale.x,currentLight.transform.localScale.y/dungeon.ContainerScale.y,currentLight.transform.localScale.z);
		}
		dungeon.ScaleElements();
		// Hides the template database so its templates do not appear in the game.
		templateDBContainerTfm.gameObject.SetActive(false);
        // Runs before the scan so rooms are initialised by the time the post-scan handler hides
        // and opens them.
        foreach (Room dungeonRoom in this.dungeonRooms) { dungeonRoom.Init(); }
        
        // The handler is subscribed before Scan is called so it runs when this scan completes.
        AstarPath.OnLatePostScan+=GenerateDungeonPostPathfindingScan;
        AstarPath.active.Scan();
	}

    /// <summary>
    /// Finishes a play-mode generation once the graph reflects the built geometry.
    /// </summary>
    private void GenerateDungeonPostPathfindingScan(AstarPath script)
    {
        // This handler removes itself on entry, so it runs once per generation.
        AstarPath.OnLatePostScan-=GenerateDungeonPostPathfindingScan;
		Transform staticContainerTfm=(Application.isPlaying?SingletonManager.Get<Dungeon>().StaticContainer:testGenerationContainerTfm);
    	
        // Because of grid graph system, we need to asert rooms bounds to hide
        foreach (Room dungeonRoom in this.dungeonRooms)
        {
            // Every kept room is hidden with all three light sets off, so only the start room
            // opened below is visible and lit.
            dungeonRoom.AssertIsLoaded();
            dungeonRoom.Hide();
			dungeonRoom.TurnCleanLights(false);
			dungeonRoom.TurnDirtyLights(false);
			dungeonRoom.TurnLowLights(false);
        }

        // Open the start room
        dungeon.StartRoom=dungeonStartRoom;
        // The start room is opened, powered and selected, and given a crystal slot and crystal,
        // making it the player's entry point.
        dungeonStartRoom.Open(true);
		dungeonStartRoom.InitAgents();
		dungeonStartRoom.Power(true,true,true,true);
        dungeonStartRoom.Select();
		dungeonStartRoom.AddCrystalSlot(false);
        dungeonStartRoom.BuildCrystal();

		// Make dungeon static (need to be done after path finding initialization!!)
		staticContainerTfm.gameObject.SetStaticRecursively(true);

	    Diagnostics.LogWarning("Dungeon generated in "+(Time.realtimeSinceStartup-generationStartTime)+" seconds (seed="+randomSeed+"/"+UnityEngine.Random.seed+")");
		// Subscribers are notified only after the dungeon has been made static.
		if (OnGenerationComplete!=null) { OnGenerationComplete(); }
    }

	/// <summary>
	/// Doors are routed here so that in play mode the Dungeon scales them, and in the editor they
	/// are kept in the test container that Clear empties.
	/// </summary>
	private void AddDynamicElementForScaling(Transform tfm)
	{
		if (Application.isPlaying) { dungeon.AddDynamicElementForScaling(tfm,null); }
		else { tfm.parent=testGenerationContainerTfm; }
	}

	/// <summary>
	/// Removes one matching segment and drops the key when its list empties, because the merge step
	/// reads the first entry of every list and must not see an empty one.
	/// </summary>
	private void RemoveLightBlocker(Dictionary<float,List<Vector2>> sections,float key,Vector2 section)
	{
		if (!sections.ContainsKey(key)) { return; }
		sections[key].Remove(section);
		if (sections[key].Count<1) { sections.Remove(key); }
	}

	/// <summary>
	/// Merges the segments on each wall line into the fewest covering ranges, turning shared and
	/// duplicate walls into a single blocker.
	/// </summary>
	private Dictionary<float,List<Vector2>> GetMergedLightBlockers(Dictionary<float,List<Vector2>> lightBlockerSections)
	{
    	Dictionary<float,List<Vector2>> mergedLightBlockerSections=new Dictionary<float,List<Vector2>>();
    	foreach (KeyValuePair<float,List<Vector2>> keyValuePair in lightBlockerSections)
    	{
    	    mergedLightBlockerSections.Add(keyValuePair.Key,new List<Vector2>());
    	    // Sorting by start lets a single sweep merge overlapping and touching ranges.
    	    Vector2[] sortedSections=keyValuePair.Value.OrderBy((Vector2 v)=>v.x).ToArray();
    	    // Starts as a zero-length range at the first start, so the first segment is absorbed
    	    // by the extend branch. Example: (0,32), (32,64), (96,128) become (0,64) and (96,128).
    	    Vector2 currentSection=new Vector2(sortedSections[0].x,sortedSections[0].x);
    	    foreach (Vector2 currentGridSection in sortedSections)
    	    {
    	        // Touching counts as overlapping (start equals current end), which joins the edges
    	        // of rooms placed side by side.
    	        if (currentGridSection.x<=currentSection.y) { if(currentSection.y<currentGridSection.y) { currentSection.y=currentGridSection.y; } }
    	        else { mergedLightBlockerSections[keyValuePair.Key].Add(currentSection); currentSection=currentGridSection; }
    	    }
    	    // The last open range is never emitted inside the loop, so it is added here.
    	    mergedLightBlockerSections[keyValuePair.Key].Add(currentSection);
    	}
    	return mergedLightBlockerSections;
	}
	#endregion
}
