using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace InfiniteCave {
	/// <summary>
	/// Holds only state; condition is never changed here, so callers must set it.
	/// </summary>
	public class InputBox {

		// FIELD ------------------------------------------------

		// fine tuning properties
		private static int BOUNDS_INCREASE = 20; // amount of extra boundary regions which would be helpful in determining a wider area for ease user touch response. the default value is 20	

		public enum TouchCondition {
			NONE, DOWN, HOVER, TRIGGERED, OFF				
		};

		// SELF
		public Rectangle bounds { get; set; }
		public TouchCondition condition { get; set; }
		//----------------------------------------------------

		// METHODS -------------------------------------------------------

		// constructors
		public InputBox(){
			this.bounds = new Rectangle ();
			this.condition = TouchCondition.NONE;
		}

		public InputBox(Rectangle r){
			this.bounds = r;
			this.condition = TouchCondition.NONE;
		}

		public InputBox( float x, float y, float width, float height ){
			SetBounds (x, y, width, height);
			this.condition = TouchCondition.NONE;
		}

		// set bounds
		// Default is no bounds.
		public void SetBounds(){
			this.bounds = new Rectangle ();
		}

		// Create bounds with x,y as upper left coordinates and width & height being self-evident.
		public void SetBounds( float x, float y, float width, float height ){
			// Casts truncate toward zero, so fractional positions and sizes lose their fractions;
			// 10.9 becomes 10.
			this.bounds = new Rectangle ((int) x, (int) y, (int) width, (int) height);
		}

		// Create bounds using texture and location as upper left coordinates
		public void SetBounds( Texture2D tex, Vector2 location ){
			this.bounds = new Rectangle ((int) location.X, (int) location.Y, tex.Width, tex.Height);
		}

		//Sets Bounds as upper left coordinates
		public void SetBounds( SpriteFont sf, string text, Vector2 location ){
			Vector2 wh = sf.MeasureString (text);
			// The measured text size is truncated the same way, so the box can be up to a pixel
			// smaller than the drawn text.
			this.bounds = new Rectangle ((int)location.X, (int)location.Y, (int)wh.X, (int)wh.Y);
		}

		// What is the condition of this input
		public bool IsDown(){
			return condition == TouchCondition.DOWN;
		}

		public bool IsHover(){
			// DOWN also counts as hover, so a pressed box reports both IsDown and IsHover.
			return condition == TouchCondition.DOWN || condition == TouchCondition.HOVER;
		}

		public bool IsTriggered(){
			return condition == TouchCondition.TRIGGERED;
		}

		public bool IsOff(){
			return condition == TouchCondition.OFF;
		}

		// Is a point inside of this box
		public bool InsideBounds(int x, int y){
			return bounds.Contains (x,y);
		}

		// Is a point inside of this wider bound box
		public bool InsideWiderBounds(int x, int y) {
			// Widens only horizontally: the box grows by BOUNDS_INCREASE on the left and right,
			// height unchanged. With the default 20, a 100x40 box at (50,60) tests as 140x40 at
			// (30,60).
			return new Rectangle (bounds.X - BOUNDS_INCREASE, bounds.Y, bounds.Width + 2*BOUNDS_INCREASE, bounds.Height).Contains (x, y);
		}

		// Is a point inside of this larger bound box
		public bool InsideLargerBounds(int x, int y) {
			// Grows on all four sides, so a 100x40 box at (50,60) tests as 140x80 at (10,40).
			// Contains excludes the right and bottom edges.
			return new Rectangle (bounds.X - BOUNDS_INCREASE, bounds.Y - BOUNDS_INCREASE, bounds.Width + 2*BOUNDS_INCREASE, bounds.Height+2*BOUNDS_INCREASE).Contains (x, y);
		}


	}
}
