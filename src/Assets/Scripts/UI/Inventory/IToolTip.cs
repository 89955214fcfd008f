// Something the tool tip can name.
public interface IToolTip
{
	string GetToolTipName();
}
