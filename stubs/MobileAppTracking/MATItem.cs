// Stand-in for Mobile App Tracking (MobileAppTracker SDK): an event item handed to the native measureActionWithEventItems.
public struct MATItem
{
	public string name;
	public int quantity;
	public double unitPrice;
	public double revenue;
}
