/*
 * A view that groups other views (a card with its view parts, a shop slot): showing or hiding it
 * shows or hides the views inside it.
 */
namespace DorlaVia.View.Behaviour
{
    public class ParentViewBehaviour : ABaseViewBehaviour
    {
    }
}
