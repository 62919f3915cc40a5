/// <summary>
/// The three states an item can be in: locked, opened or selected.
/// </summary>
public enum ItemState {
	Locked,
	Opened,
	Selected
}
