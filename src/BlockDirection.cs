/// <summary>
/// Names the two block orientations, vertical and horizontal.
/// </summary>
public enum BlockDirection {
	BlockDirectionVertical,
	BlockDirectionHorizon
}
