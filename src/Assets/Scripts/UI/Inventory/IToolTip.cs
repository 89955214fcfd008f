// Something the tool tip can name (the classes name it; nothing calls through it).
public interface IToolTip
{
}
