/*
 * Runs a solid platform that, once the hero stands on it, moves at 1.25 pixels per frame through
 * the points of a named Pathway. It carries any dynamic objects standing on it and stops after the
 * last point. Initialize needs that Pathway to exist in the scene. StartPlat puts the platform
 * back at its start with the full route.
 */
using MelneTia.Engine.Utils;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelneTia.Objects.GameObjects
{
	internal class RailPlatform : Object2D
	{
		private List<Vector2> _originalPoints;
		private List<Vector2> _points;
		private bool _activated;
		private List<DynamicObject> _touchingObjects = new List<DynamicObject>();
		private Vector2 _direction;
		private string _pathway;
		private Vector2 _initialPos;
		public RailPlatform(string pathway, Vector2 position) : base(Loader.LoadTexture("Objects/7/railPlat", Loader.ContentGroup.LEVEL))
		{
			this._pathway = pathway;
			this.isSolid = true;
			this.collidesWithSolid = false;
			// Position is placed at the texture's horizontal center and 26 pixels down, to match
			// the 0.5/0.7 origin.
			this.Position = (this._initialPos = position + new Vector2((float)(this.texture.Width / 2), 26f));
			this.setOrigin(0.5f, 0.7f);
		}
		public override void Initialize()
		{
			this._originalPoints = Sandbox.Self.GetObjectByName<Pathway>(this._pathway).PointList;
			this.StartPlat();
			base.Initialize();
		}
		public void StartPlat()
		{
			// A new list, so removing reached points never changes the Pathway's own list.
			this._points = new List<Vector2>(this._originalPoints);
			this._activated = false;
			this._direction = Vector2.Zero;
			this._touchingObjects = new List<DynamicObject>();
			this.Position = this._initialPos;
		}
		public override void Update(GameTime gameTime)
		{
			if (this._activated && this._points.Count > 0)
			{
				// Direction is recomputed toward the next point on every frame.
				this._direction = this._points[0] - this.Position;
				this._direction.Normalize();
				for (int i = this._touchingObjects.Count - 1; i >= 0; i--)
				{
					if (this._touchingObjects[i].PointCast(Object2D.Facing.DOWN, this))
					{
						this._touchingObjects[i].Position += this._direction * 1.25f;
					}
					else
					{
						this._touchingObjects.RemoveAt(i);
					}
				}
				this.Position += this._direction * 1.25f;
				// A point counts as reached within 1 pixel, and the platform then heads for the
				// next one.
				if (Vector2.Distance(this._points[0], this.Position) < 1f)
				{
					this._points.RemoveAt(0);
				}
			}
			else
			{
				this._direction = Vector2.Zero;
			}
			base.Update(gameTime);
		}
		public override void OnCollide(Object2D otherObject)
		{
			if (otherObject is Hero && (otherObject as Hero).PointCast(Object2D.Facing.DOWN, this))
			{
				this._activated = true;
			}
			// Unlike Lift, an object is added only when it is already standing on top.
			if (otherObject is DynamicObject && !this._touchingObjects.Contains(otherObject) && (otherObject as DynamicObject).PointCast(Object2D.Facing.DOWN, this))
			{
				this._touchingObjects.Add(otherObject as DynamicObject);
			}
			base.OnCollide(otherObject);
		}
		public override void CalculateCollisionBounds()
		{
			// A 100x24 box centered on X, with its bottom edge at Position.Y.
			this.collisionBounds = new Rectangle((int)this.Position.X - 50, (int)this.Position.Y - 24, 100, 24);
		}
	}
}
