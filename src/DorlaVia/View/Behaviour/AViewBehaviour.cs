/*
 * Base of views that build content of their own (lists of entries, card decks, reward buttons).
 * Entries created during OnShowView are nested views too and are shown right after it.
 */
namespace DorlaVia.View.Behaviour
{
    public abstract class AViewBehaviour : ABaseViewBehaviour
    {
    }
}
