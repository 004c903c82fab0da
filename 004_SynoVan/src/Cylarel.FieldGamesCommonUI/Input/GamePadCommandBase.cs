/*
 * Empty base type that lets GamePadCommandManager keep differing gamepad bindings in one list.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cylarel.FieldGamesCommonUI.Input
{
    public class GamePadCommandBase
    {
        public GamePadCommandBase()
        {

        }
    }
}
