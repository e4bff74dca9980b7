/// <summary>
/// Lets a system veto the placement of a placeholder pickup in the track.
/// </summary>
public interface IPickupSelectionDelegate
{
    bool BlockPickupPlacement(ePickups lPickup);
}
