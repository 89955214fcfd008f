// A component that a cheat can solve (the classes name it; nothing calls through it).
public interface ICheats
{
}
