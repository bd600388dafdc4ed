/// <summary>
/// Contract for any object that advances movement through UpdateMovement calls.
/// </summary>
public interface IMovementController
{
	void UpdateMovement();
}
