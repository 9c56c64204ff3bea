// A tile's place on the map grid. Compared by value: it keys the map's tile dictionary.
[System.Serializable]
public class MapCoordinate
{
	public int x;
	public int y;

	public MapCoordinate(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public MapCoordinate Clone()
	{
		return new MapCoordinate(x, y);
	}

	/// <summary>
	/// Counts grid steps without diagonals: (1,2) to (4,0) gives 3+2=5.
	/// </summary>
	public int CalculateManhattanDistanceBetweenCoordinates(MapCoordinate other)
	{
		return System.Math.Abs(x - other.x) + System.Math.Abs(y - other.y);
	}

	public static int CalculateManhattanDistanceBetweenCoordinates(MapCoordinate a, MapCoordinate b)
	{
		return a.CalculateManhattanDistanceBetweenCoordinates(b);
	}

	/// <summary>
	/// A diagonal step counts as one: (1,2) to (4,0) gives max(3,2)=3, returned as a float.
	/// </summary>
	public float CalculateChebyshevDistanceBetweenCoordinates(MapCoordinate other)
	{
		return System.Math.Max(System.Math.Abs(x - other.x), System.Math.Abs(y - other.y));
	}

	public static MapCoordinate operator +(MapCoordinate a, MapCoordinate b)
	{
		return new MapCoordinate(a.x + b.x, a.y + b.y);
	}

	public static MapCoordinate operator -(MapCoordinate a, MapCoordinate b)
	{
		return new MapCoordinate(a.x - b.x, a.y - b.y);
	}

	/// <summary>
	/// Equality by value that accepts nulls: two nulls are equal and one null is not. Equals and
	/// GetHashCode follow it, so dictionary and set keys match by x and y.
	/// </summary>
	public static bool operator ==(MapCoordinate a, MapCoordinate b)
	{
		if (ReferenceEquals(a, b))
			return true;
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			return false;
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(MapCoordinate a, MapCoordinate b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return this == (obj as MapCoordinate);
	}

	public override int GetHashCode()
	{
		// Equal coordinates give equal hashes; multiplying x by 397 keeps (1,0) and (0,1) apart,
		// at 397 and 1.
		return (x * 397) ^ y;
	}

	// "(x;y)": no comma, so it stays one value inside JSONHelper's strings.
	public override string ToString()
	{
		return "(" + x + ";" + y + ")";
	}

	public static MapCoordinate FromString(string text)
	{
		// Reads ToString's form back: "(3;-2)" gives 3 and -2. Text without a semicolon, or with
		// parts that are not numbers, throws.
		string[] parts = text.Trim().Trim('(', ')').Split(';');
		return new MapCoordinate(int.Parse(parts[0]), int.Parse(parts[1]));
	}
}
