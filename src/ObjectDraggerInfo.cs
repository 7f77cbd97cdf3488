using UnityEngine;

/// <summary>
/// Tags, layers and drag speeds shared by the dragger managers, the draggers, the snapping and the
/// ground marker. The tags and layers must exist in the project's tag manager.
/// </summary>
public static class ObjectDraggerInfo
{
	public const string furnitureTag = "Furniture";
	public const string accessoireTag = "Accessoire";
	public const string fixedAccessoireTag = "FixedAccessoire";
	public const string groupParentTag = "GroupParent";
	public const string markerTag = "Marker";
	public const int markerLayer = 9;
	// Holds the layer index 8 of the model pieces, not a bit mask: the callers shift it themselves (1 << value).
	public static LayerMask InteractiveObjectLayer = 8;
	// No texture of that kind is in Resources and none is set, so the ring is drawn untextured.
	public static Texture markerTexture;
	// Velocity per unit of distance to the finger: at Unity's 0.02 s physics step the accessory's snap
	// pull (speed * 10) closes its gap in one step, and a drag covers most of its way in half a second.
	public static float speed = 5f;
	// A piece never moves faster than 10 units a second, however far the finger jumps.
	public static float maxSpeed = 10f;
}
