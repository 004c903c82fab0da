/*
 * Control that turns pointer moves over its first clickable region into movement deltas for
 * OnMoved, and a release after such moves into OnReleased; derived classes override these two
 * hooks.
 */
using Cylarel.FieldGamesBaseModel;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Cylarel.FieldGamesCommonUI.Controls
{
    public class TouchPadRenderer : ClickableControlRenderer
    {
        /// <summary>
        /// False from the first move until the next release, which tells a drag apart from a plain
        /// press and release.
        /// </summary>
        private bool canClick = true;

        public TouchPadRenderer()
        {
            // A region must already be in the collection when this constructor runs; otherwise no
            // move command is wired.
            var region = ClickableRegions.FirstOrDefault();
            if(region != null)
            {
                region.PointerMoveCommand = new GameObjectCommand { Executor = this, Id = "PointerMoveCommand" };
            }
        }

        public override void Execute(GameObjectCommand command)
        {
            if(command.Id == "PointerMoveCommand")
            {
                // Parameters of any other type are ignored.
                var parameters = command.CommandParameters as PointerMoveCommandParameters;
                if(parameters != null)
                {
                    // Movement since the previous event: from (10,5) to (13,9) gives (3,4).
                    var delta = parameters.Location - parameters.PreviousLocation;
                    canClick = false;
                    OnMoved(delta);
                }
            }
            else if(command.Id == "PointerReleasedCommand" && !canClick)
            {
                if (command.Id == "PointerReleasedCommand")
                {
                    // A release after moves ends the drag. A release with no moves in between is
                    // handed to base.Execute instead.
                    canClick = true;
                    OnReleased();
                }
            }
            else
            {
                base.Execute(command);
            }
        }

        protected virtual void OnMoved(Vector2 delta)
        {
            
        }

        protected virtual void OnReleased()
        {
            
        }
    }
}
