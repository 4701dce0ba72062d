/*
 * Runs one stage: it spawns a waypoint on each ring node listed in WaypointsAt, places the player
 * at the start node, and moves the player around the closed ring of Nodes by the shorter direction
 * when a waypoint is touched. It also hands cats free target nodes from three pools that they take
 * and give back, and it orders only cats that are not busy. It spawns smoke puffs, restores the
 * cucumber and laser pen, and plays sounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stage : MonoBehaviour {

	[SerializeField] private GameObject WaypointObj;
	/// <summary>
	/// Nodes form a closed ring: stepping past the last index wraps to 0 and stepping below 0 wraps
	/// to the last.
	/// </summary>
	[SerializeField] private Transform[] Nodes;
	/// <summary>
	/// A waypoint is spawned only for entries that also appear in Nodes.
	/// </summary>
	[SerializeField] private Transform[] WaypointsAt;
	[SerializeField] private Transform StartNode;
	[SerializeField] private Transform[] RandomCatMovementNodes;
	[SerializeField] private Transform[] FoodDishNodes;
	[SerializeField] private Transform[] ScratchPostNodes;

	[SerializeField] private List<CatControl> AllCats;

	[SerializeField] private AudioSource AudioSource;
	[SerializeField] private AudioClip[] AudioClips;

	private Player _Player;

	#region Properties

	private List<Transform> FreeRandomNodes { get; set; }
	private List<Transform> FreeFoodDishNodes { get; set; }
	private List<Transform> FreeScratchPostNodes { get; set; }
	private GameObject PuffOfSmokeObj { get; set; }

	public bool IsLookingAtInteractableObject { get; set; }
	public LaserSpot LaserSpot { get; set; }

	public Player Player {
		get {
			if (_Player == null) {
				_Player = GameObject.FindWithTag("Player").GetComponent<Player>();
			}
			return _Player;
		}
	}

	private int NodeCurrent { get; set; }
	private Waypoint[] Waypoints { get; set; }

	#endregion

	#region Unity Methods

	/// <summary>
	/// Scans Nodes in order, so Waypoints is filled in ring order rather than WaypointsAt order; i
	/// counts the filled slots.
	/// </summary>
	private void Awake() {
		Waypoints = new Waypoint[WaypointsAt.Length];
		int i = 0;

		for (int n = 0; n < Nodes.Length; n++) {
			for (int w = 0; w < WaypointsAt.Length; w++) {
				if (WaypointsAt[w] == Nodes[n]) {
					GameObject wayObj = Instantiate(WaypointObj);
					wayObj.transform.position = Nodes[n].transform.position;
					Waypoint wayScript = wayObj.GetComponent<Waypoint>();
					wayScript.Initiate(this, n);

					if (Nodes[n] == StartNode) {
						Player.SetPosition(StartNode.transform.position);
						wayScript.Deactivate();
						NodeCurrent = n;
					}

					Waypoints[i] = wayScript;
					i++;
				}
			}
		}

		// The pools are copies, so nodes reserved by cats leave these lists while the serialized
		// arrays stay intact.
		FreeRandomNodes = new List<Transform>();
		foreach (Transform n in RandomCatMovementNodes) {
			FreeRandomNodes.Add(n);
		}

		FreeFoodDishNodes = new List<Transform>();
		foreach (Transform n in FoodDishNodes) {
			FreeFoodDishNodes.Add(n);
		}

		FreeScratchPostNodes = new List<Transform>();
		foreach (Transform n in ScratchPostNodes) {
			FreeScratchPostNodes.Add(n);
		}

		PuffOfSmokeObj = GameObjectFactory.GetObject(PathFinder.ForParticlePrefab(Constants.Prefabs.Particles.PuffOfSmoke));
	}

	#endregion

	#region Sets New Waypoint

	/// <summary>
	/// Ignored while the player is moving. The increasing-index (dir 1) and decreasing-index (dir
	/// -1) paths are both measured and the shorter wins, and a tie takes dir -1. Example: with six
	/// evenly spaced nodes, current 1 and target 3, dir 1 gives 1,2,3 over two segments and dir -1
	/// gives 1,0,5,4,3 over four, so dir 1 is used.
	/// </summary>
	public void MoveToNode(int targetNode) {
		if (!Player.Moving) {
			float totalDistClockwise = GetDistanceBetweenNodes(NodeCurrent, targetNode, 1);
			float totalDistAntiClockwise = GetDistanceBetweenNodes(NodeCurrent, targetNode, -1);

			Transform[] nodes = new Transform[0];
			float dist = 0.0f;

			if (totalDistClockwise < totalDistAntiClockwise) {
				nodes = GetNodes(NodeCurrent, targetNode, 1);
				dist = totalDistClockwise;
			} else {
				nodes = GetNodes(NodeCurrent, targetNode, -1);
				dist = totalDistAntiClockwise;
			}

			// Every waypoint is re-enabled, then the one at the new node is disabled so the player
			// cannot pick where they are headed.
			NodeCurrent = targetNode;
			Player.MoveToWaypoint(nodes, dist, Nodes[targetNode]);
			ActivateWaypoints();
			WaypointAtNode(NodeCurrent).Deactivate();
			PlayAudio(0);
		}
	}

	/// <summary>
	/// Walks from nodeStart in steps of dir, wrapping at both ends, and sums the segment lengths;
	/// it returns 0 when the start equals the end.
	/// </summary>
	private float GetDistanceBetweenNodes(int nodeStart, int nodeEnd, int dir) {
		int n = nodeStart;
		float totalDist = 0.0f;
		while (n != nodeEnd) {
			Vector3 nPos = Nodes[n].transform.position;
			n += dir;
			if (n == Nodes.Length) {
				n = 0;
			} else if (n < 0) {
				n = Nodes.Length - 1;
			}
			Vector3 nextPos = Nodes[n].transform.position;
			float dist = Vector3.Distance(nPos, nextPos);
			totalDist += dist;
		}
		return totalDist;
	}

	/// <summary>
	/// The path includes both ends: from 5 to 1 with dir 1 on six nodes it gives 5,0,1.
	/// </summary>
	private Transform[] GetNodes(int nodeStart, int nodeEnd, int dir) {
		List<Transform> templist = new List<Transform>();
		templist.Add(Nodes[nodeStart]);
		int n = nodeStart;

		while (n != nodeEnd) {
			n += dir;
			if (n == Nodes.Length) {
				n = 0;
			} else if (n < 0) {
				n = Nodes.Length - 1;
			}
			templist.Add(Nodes[n]);
		}

		Transform[] nodes = new Transform[templist.Count];
		for (int i = 0; i < nodes.Length; i++) {
			nodes[i] = templist[i];
		}

		return nodes;
	}

	private void ActivateWaypoints() {
		foreach (Waypoint w in Waypoints) {
			w.Activate();
		}
	}

	/// <summary>
	/// Falls back to the first waypoint when none has the given node index.
	/// </summary>
	private Waypoint WaypointAtNode(int node) {
		for (int i = 0; i < Waypoints.Length; i++) {
			if (Waypoints[i].Node == node) {
				return Waypoints[i];
			}
		}
		return Waypoints[0];
	}

	#endregion

	#region Ai Logic

	/// <summary>
	/// Returns the live pool, not a copy, so callers' Add and Remove change the shared free set;
	/// other action types give null.
	/// </summary>
	private List<Transform> GetEmptyNodesList(ActionType actionType) {
		switch (actionType) {
			case ActionType.IDLE:
				return FreeRandomNodes;
			case ActionType.EATING:
				return FreeFoodDishNodes;
			case ActionType.SCRATCH_POST:
			return FreeScratchPostNodes;
			default:
				return null;
		}
	}

	public void ScareCatsInRange(Vector3 scareCentre, float scareRange) {
		List<CatControl> cats = GetListOfCats();

		foreach (CatControl cat in cats) {
			float distToCat = Vector3.Distance(cat.transform.position, scareCentre);
			if (distToCat < scareRange) {
				cat.Scare(scareCentre);
			}
		}
	}

	/// <summary>
	/// Reserves a random free node by removing it from its pool; the pool must hold at least one
	/// node, and the caller gives the node back through ReturnNodeToList with the same action type.
	/// </summary>
	public Transform GetRandomNode(ActionType actionType) {
		List<Transform> nodes = GetEmptyNodesList(actionType);

		int rand = Random.Range(0, nodes.Count);
		Transform node = nodes[rand];
		nodes.Remove(node);

		return node;
	}

	/// <summary>
	/// Uses the idle pool only; the test is strictly greater, so among equal distances the earlier
	/// node wins, and an empty pool yields null.
	/// </summary>
	public Transform GetFurthestNode(Vector3 position) {
		List<Transform> nodes = GetEmptyNodesList(ActionType.IDLE);

		Transform furthestNode = null;
		float distNode = 0.0f;

		foreach (Transform node in nodes) {
			float dist = Vector3.Distance(node.transform.position, position);
			if (dist > distNode) {
				distNode = dist;
				furthestNode = node;
			}
		}

		nodes.Remove(furthestNode);

		return furthestNode;
	}

	public void ReturnNodeToList(Transform node, ActionType actionType) {
		List<Transform> nodes = GetEmptyNodesList(actionType);
		nodes.Add(node);
	}

	/// <summary>
	/// Sends up to two distinct idle cats; removing each pick from the temporary list stops the
	/// same cat being chosen twice.
	/// </summary>
	public void SendCatsToFoodDish() {
		List<CatControl> cats = GetListOfCats();

		for (int i = 0; i < 2 && cats.Count > 0; i++) {
			int rand = Random.Range(0, cats.Count);
			CatControl cat = cats[rand];
			cat.GoToFoodDish();
			cats.Remove(cat);
		}
	}

	/// <summary>
	/// Clamps the request to the number of idle cats and returns how many were sent: asking for 3
	/// with 2 idle returns 2.
	/// </summary>
	public int SendCatsToScratchPost(int numberOfCats) {
		List<CatControl> cats = GetListOfCats();
		numberOfCats = Mathf.Min(numberOfCats, cats.Count);

		for (int i = 0; i < numberOfCats; i++) {
			int rand = Random.Range(0, cats.Count);
			CatControl cat = cats[rand];
			cat.GoToScratchPost();
			cats.Remove(cat);
		}

		return numberOfCats;
	}

	public void SendCatToBox() {
		List<CatControl> cats = GetListOfCats();
		if (cats.Count == 0) {
			return;
		}

		int rand = Random.Range(0, cats.Count);
		CatControl cat = cats[rand];
		cat.GoToBox();
		cats.Remove(cat);
	}

	private List<CatControl> GetListOfCats() {
		List<CatControl> cats = new List<CatControl>();

		foreach (CatControl cat in AllCats) {
			if (!cat.IsBusy) {
				cats.Add(cat);
			}
		}

		return cats;
	}

	#endregion

	public void RestoreCucumber() {
		Cucumber cucumber = GameObject.Find("Cucumber").GetComponent<Cucumber>();
		CreatePuffOfSmoke(cucumber.transform.position);
		cucumber.Restore();
	}

	public void RestoreLaserPen() {
		LaserPen laserPen = GameObject.Find("Laser Pen").GetComponent<LaserPen>();
		CreatePuffOfSmoke(laserPen.transform.position);
		laserPen.Restore();
	}

	/// <summary>
	/// Returns infinity when there is no laser spot, so any range check against it fails.
	/// </summary>
	public float GetDistanceToLaserSpot(Vector3 catPos) {
		if (this.LaserSpot != null) {
			return Vector3.Distance(catPos, LaserSpot.transform.position);
		}

		return Mathf.Infinity;
	}



	public void CreatePuffOfSmoke(Vector3 pos) {
		GameObject puff = Instantiate(PuffOfSmokeObj);
		puff.transform.position = pos;
	}

	/// <summary>
	/// Replaces the current clip, which cuts off any sound already playing; MoveToNode plays index
	/// 0.
	/// </summary>
	public void PlayAudio(int type) {
		AudioSource.clip = AudioClips[type];
		AudioSource.Play();
	}
}
