// The bonus a slicing combo gives.
public enum ComboType {
	Bonus2,
	Bonus3
}
