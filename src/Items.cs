/// <summary>
/// Six skin items, numbered from zero in the order declared.
/// </summary>
public enum Items {
	Skin1,
	Skin2,
	Skin3,
	Skin4,
	Skin5,
	Skin6
}
