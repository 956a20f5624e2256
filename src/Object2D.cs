using System;
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia
{
    public class Object2D
    {
        public enum Facing
        {
            UP,
            DOWN,
            LEFT,
            RIGHT
        }

        public Vector2 Position;
        public Vector2 previousPosition;
        public Texture2D texture;
        public Rectangle sourceRectangle;
        public Vector2 Origin;
        public Vector2 drawOffset;
        public Rectangle Offset;
        protected Vector2 _scale = Vector2.One;
        protected float _rotation;
        public float alpha = 1f;
        public Color color = Color.White;
        public SpriteEffects effect = SpriteEffects.None;
        public float depth;
        public bool visible = true;
        public string name = "";
        public int spriteLayer = 2;
        public bool lowPriority;
        public bool onScreen;

        public Rectangle collisionBounds;
        public bool isSolid;
        public bool isSemiSolid;
        public bool isGround;
        public bool isIce;
        public bool isHookable;
        public bool ethereal;
        public bool collidesWithSolid = true;
        public bool ignoresCollision;
        public bool ignoresSemiSolid;
        public bool ignoresEthereal;
        public bool crushesVertically;
        public bool crushesHorizontally;
        public bool crossbowLock;
        public bool kill;
        public List<Type> ignoreCollisionWith = new List<Type>();
        public List<Object2D> collidingObjects = new List<Object2D>();
        public Dictionary<Facing, bool> collided = new Dictionary<Facing, bool>
        {
            { Facing.UP, false },
            { Facing.DOWN, false },
            { Facing.LEFT, false },
            { Facing.RIGHT, false }
        };

        private Vector2 originFactor = new Vector2(0.5f, 0.5f);

        public Object2D()
            : this(null)
        {
        }

        public Object2D(Texture2D texture)
        {
            this.texture = texture;
            CalculateSource();
            setOrigin(0.5f, 0.5f);
        }

        public Vector2 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public float ScaleX
        {
            get { return _scale.X; }
            set { _scale.X = value; }
        }

        public float ScaleY
        {
            get { return _scale.Y; }
            set { _scale.Y = value; }
        }

        // graus; _rotation guarda radianos
        public float Rotation
        {
            get { return MathHelper.ToDegrees(_rotation); }
            set { _rotation = MathHelper.ToRadians(value); }
        }

        // tamanho desenhado; atribuir estica a textura
        public float Width
        {
            get { return sourceRectangle.Width * ScaleX; }
            set { ScaleX = value / sourceRectangle.Width; }
        }

        public float Height
        {
            get { return sourceRectangle.Height * ScaleY; }
            set { ScaleY = value / sourceRectangle.Height; }
        }

        public void CalculateSource()
        {
            sourceRectangle = texture != null ? texture.Bounds : Rectangle.Empty;
            Origin = new Vector2(sourceRectangle.Width * originFactor.X, sourceRectangle.Height * originFactor.Y);
        }

        public void setOrigin(float x, float y)
        {
            originFactor = new Vector2(x, y);
            Origin = new Vector2(sourceRectangle.Width * x, sourceRectangle.Height * y);
        }

        public Vector2 getOriginFactor()
        {
            return originFactor;
        }

        public virtual void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle((int)(Position.X - Origin.X * ScaleX), (int)(Position.Y - Origin.Y * ScaleY),
                (int)(sourceRectangle.Width * ScaleX), (int)(sourceRectangle.Height * ScaleY));
            collisionBounds.X += Offset.X;
            collisionBounds.Y += Offset.Y;
            collisionBounds.Width += Offset.Width;
            collisionBounds.Height += Offset.Height;
        }

        public virtual void Initialize()
        {
        }

        // as caixas seguem a posição no Physics; quem lê depois de mover vê as do começo do quadro
        public virtual void Update(GameTime gameTime)
        {
            if (Sandbox.Self != null && Sandbox.Self.camera != null)
            {
                Rectangle view = Sandbox.Self.camera.GetCameraBounds();
                onScreen = view.Intersects(collisionBounds) || view.Contains(Position.ToPoint());
            }
        }

        public virtual void PostUpdate()
        {
            previousPosition = Position;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (!visible || texture == null)
                return;
            spriteBatch.Draw(texture, new Vector2((int)Position.X + (int)drawOffset.X, (int)Position.Y + (int)drawOffset.Y),
                sourceRectangle, Color.Multiply(color, alpha), _rotation, Origin, _scale, effect, depth);
        }

        public virtual void Trigger()
        {
        }

        public virtual void OnCollide(Object2D otherObject)
        {
        }

        public virtual void OnCollide(Tile tile)
        {
        }

        public virtual void OnCrushed(Facing direction)
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual bool Clicked()
        {
            return Controller.MouseLeftPressed() && collisionBounds.Contains(Controller.MousePosition);
        }
    }
}
