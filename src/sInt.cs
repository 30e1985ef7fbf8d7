using System;

/// <summary>An int kept in the save data as an object, so a list of them can be searched for null.</summary>
[Serializable]
public class sInt
{
	public int n;

	public sInt(int n)
	{
		this.n = n;
	}
}

/// <summary>A key and its value, kept in the save data.</summary>
[Serializable]
public class sIntKV
{
	public int k;
	public int v;

	public sIntKV(int k, int v)
	{
		this.k = k;
		this.v = v;
	}
}
