/*
 * Draws one earth cell of the field. A filled cell is drawn as a single sprite. A dug cell is
 * drawn in two stencil passes: the first writes a mask frame, chosen by the cell's EarthState,
 * into the stencil buffer, and the second draws the earth sprite only where the mask wrote.
 * UpdateAnimationSettings fixes which part of the earth sheet a cell shows from its grid position.
 * For a dug cell, Render ends the caller's sprite batch and opens a new deferred one, so it must
 * run between Begin and End.
 */
using Cylarel.FieldGamesBaseModel;
using Cylarel.FieldGamesCommonUI;
using Cylarel.Digger.Engine;
using Cylarel.FieldGamesCommonUI.Controls;
using Cylarel.FieldGamesCommonUI.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace Cylarel.Digger
{
	public class EarthAnimator : MovingObjectAnimator
	{
		/// <summary>
		/// Stencil state for the mask pass: every drawn pixel passes and writes 1. The alpha test
		/// effect discards transparent pixels, which then write nothing, so only the visible shape
		/// of the mask is marked.
		/// </summary>
		private readonly DepthStencilState maskState = new DepthStencilState
		{
			StencilEnable = true,
			StencilFunction = CompareFunction.Always,
			StencilPass = StencilOperation.Replace,
			ReferenceStencil = 1,
			DepthBufferEnable = false
		};

		/// <summary>
		/// Stencil state for the sprite pass: a pixel passes only where the reference 1 is less
		/// than or equal to the stored value, which means inside the area the mask pass marked, and
		/// it keeps the stored value.
		/// </summary>
		private readonly DepthStencilState imageState = new DepthStencilState
		{
			StencilEnable = true,
			StencilFunction = CompareFunction.LessEqual,
			StencilPass = StencilOperation.Keep,
			ReferenceStencil = 1,
			DepthBufferEnable = false
		};

		public EarthAnimator(AnimatorParameters parameters) : base(parameters)
		{
			AnimationMeasure = new CellAnimatorMeasure();
		}

		public SpriteSheet BackgroundMaskSpriteSheet { get; set; }

		public override void Render(BaseGamePanel gamePanel, SpriteBatch spriteBatch, GameTime gameTime)
		{
			if (CanBeRendered && Image != null)
			{
				Rect destinationRect = DestinationRect;
				Rect sourceRect = SourceRect;
				if (destinationRect.IsValid && sourceRect.IsValid)
				{
					if (AnimatorParameters.DrawBoundingBox)
					{
						// The last frame's box is drawn by now: the batch may draw this one only at its end.
						BoundingBoxTexture?.Dispose();
						BoundingBoxTexture = Utilities.CreateRectangleTexture(gamePanel, destinationRect, 2.0,
							new RectangleStyle() { Background = new SolidColorBrush(Color.Transparent), Stroke = new SolidColorBrush(Color.Red) });

						spriteBatch.Draw(BoundingBoxTexture, destinationRect.Location, Color.White);
					}

					// The offset is applied after the bounding box is drawn, so the box marks the
					// untransformed position.
					destinationRect.Offset(Transform.Offset);

					if (AnimatedObject is Earth earth)
					{
						if (earth.State == EarthState.Filled)
						{
							spriteBatch.Draw(Image, destinationRect.ToRectangle(), sourceRect.ToRectangle(),
								TintColor, Transform.Rotation, Transform.Origin, SpriteEffects.None, 0);
						}
						else
						{
							// The alpha test effect replaces the sprite batch's own projection, so
							// it needs one that maps back buffer pixels with y pointing down.
							var projection = Matrix.CreateOrthographicOffCenter(
								0,
								gamePanel.Graphics.GraphicsDevice.PresentationParameters.BackBufferWidth,
								gamePanel.Graphics.GraphicsDevice.PresentationParameters.BackBufferHeight,
								0, 0, 1);

							var alphaTestEffect = new AlphaTestEffect(gamePanel.Graphics.GraphicsDevice) { Projection = projection };

							// Filled is handled above, and any other unlisted state keeps mask
							// frame 0.
							int frameIdx = 0;
							switch (earth.State)
							{
								case EarthState.EmptyBottom: frameIdx = 1; break;
								case EarthState.EmptyLeft: frameIdx = 2; break;
								case EarthState.EmptyRight: frameIdx = 3; break;
								case EarthState.EmptyTop: frameIdx = 4; break;
							}

							//Mask
							spriteBatch.End();
							spriteBatch.Begin(effect: alphaTestEffect, depthStencilState: maskState, sortMode: SpriteSortMode.Immediate);
							spriteBatch.Draw(BackgroundMaskSpriteSheet.Image, destinationRect.ToRectangle(), BackgroundMaskSpriteSheet.GetSourceRect(frameIdx).ToRectangle(),
								TintColor, Transform.Rotation, Transform.Origin, SpriteEffects.None, 0);
							spriteBatch.End();

							//Sprite
							spriteBatch.Begin(effect: alphaTestEffect, depthStencilState: imageState, sortMode: SpriteSortMode.Immediate);
							spriteBatch.Draw(Image, destinationRect.ToRectangle(), sourceRect.ToRectangle(),
								TintColor, Transform.Rotation, Transform.Origin, SpriteEffects.None, 0);
							spriteBatch.End();
							alphaTestEffect.Dispose();

							// Reopens a batch with Deferred sorting and otherwise default
							// settings, so drawing after this animator can go on.
							spriteBatch.Begin(sortMode: SpriteSortMode.Deferred);
						}
					}
				}
			}
		}

		public override void UpdateAnimationSettings(object updateParameters)
		{
			if (AnimatedObject is BaseMovingObject movingObject)
			{
				// Picks the sprite by row-major cell index: on a field 15 wide, the cell at row 2,
				// column 3 gets sprite 2 * 15 + 3 = 33.
				SpriteIdx = movingObject.Cell.Row * ((BaseFieldModel)movingObject.GameModel).Width + movingObject.Cell.Column;
				SpriteCount = 1;

				base.UpdateAnimationSettings(updateParameters);
			}
		}
	}
}
