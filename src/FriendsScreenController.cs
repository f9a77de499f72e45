/*
 * Adds nothing to PuppetBaseScreenController; all behaviour is inherited from it.
 */
using Assets.Scripts.Screens;

public class FriendsScreenController : PuppetBaseScreenController
{
}
