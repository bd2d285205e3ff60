/// <summary>
/// Mutable box holding one string, set by the constructor and replaceable through Value.
/// </summary>
internal class StringHolder
{
	private string value;

	public string Value
	{
		get
		{
			return this.value;
		}
		set
		{
			this.value = value;
		}
	}

	public StringHolder(string value)
	{
		this.value = value;
	}
}
