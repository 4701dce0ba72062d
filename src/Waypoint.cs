/*
 * Marks one ring node the player can travel to. Initiate must run first: it fetches the child PTFX
 * particle system, that child's renderer and the capsule collider. After that, Activate and
 * Deactivate switch the particles and the collider together, Highlight and UnHighlight retint the
 * material, and Touched asks the stage to move there.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {

	#region Properties

	private Renderer Renderer { get; set; }
	private Stage Stage { get; set; }
	private CapsuleCollider Collider { get; set; }
	private ParticleSystem PTFX { get; set; }

	public int Node { get; set; }

	#endregion

	public void Initiate(Stage stage, int node) {
		Transform particle = transform.Find("PTFX").transform;
		PTFX = particle.GetComponent<ParticleSystem>();
		Renderer = particle.GetComponent<Renderer>();
		Collider = GetComponent<CapsuleCollider>();
		Stage = stage;
		Node = node;

		UnHighlight();
	}

	public void Activate() {
		PTFX.Play();
		Collider.enabled = true;
	}

	public void Deactivate() {
		PTFX.Stop();
		Collider.enabled = false;
	}

	public void Highlight() {
		Renderer.material.SetColor("_TintColor", new Color(0.0745f, 0.69f, 0.18f, 0.5f));
	}

	public void UnHighlight() {
		Renderer.material.SetColor("_TintColor", new Color(0.69f, 0.42f, 0.0745f, 0.5f));
	}

	public void Touched() {
		 Stage.MoveToNode(Node);
	}
}
