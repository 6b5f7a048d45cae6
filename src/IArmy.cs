// Marker for a battle unit (Army).
public interface IArmy
{
}
