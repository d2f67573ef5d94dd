/// <summary>
/// Declared by FKInterface's fields only; it holds nothing here.
/// </summary>
public class VehicleRaceData
{
}
