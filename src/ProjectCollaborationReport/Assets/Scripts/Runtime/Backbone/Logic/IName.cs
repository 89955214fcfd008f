/// <summary>
/// Lets an object report its name; registry products implement it.
/// </summary>
public interface IName {
    string GetName();
}
