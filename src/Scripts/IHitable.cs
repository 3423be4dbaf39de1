/// <summary>
/// Lets an object take damage: Hit receives the amount to take.
/// </summary>
public interface IHitable
{
    void Hit(int damage);
}
