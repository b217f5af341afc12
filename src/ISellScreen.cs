// A screen whose item list can open the sell screen.
public interface ISellScreen
{
}
