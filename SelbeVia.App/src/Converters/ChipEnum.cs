namespace SelbeVia.App.Converters
{
	public enum ChipEnum
	{
		ToDo, Current, Done
	}
}
