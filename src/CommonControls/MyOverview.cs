/*
 * Grid type that adds nothing to MyGrid's behaviour.
 */
namespace CommonControls
{
    public class MyOverview : MyGrid
    {
    }
}
