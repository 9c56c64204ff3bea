// The data log's entry states under the name the shop uses; they are DataLogEntry's own values, so the two compare.
public static class DataLogStatus
{
	public const DataLogEntry.DataEntryStatus Undiscovered = DataLogEntry.DataEntryStatus.undiscovered;
}
