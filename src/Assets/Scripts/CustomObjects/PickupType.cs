// The kinds of junk Finn collects.
public enum PickupType {
	Diamonds,
	Fruit,
	Metal,
	Candy,
	Soulless
}
