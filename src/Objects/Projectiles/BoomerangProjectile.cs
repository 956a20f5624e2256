/*
 * A returning, target-seeking boomerang. For its first 50 updates it flies along Direction and
 * homes on the best-scoring nearby crossbowLock object; hitting a solid ends this phase early and
 * reverses it. Afterwards it clears its hit list once, targets the hero, speeds up and turns
 * harder each frame, and ignores solids. It is removed on reaching the hero or after 600 return
 * frames. TargetsHit keeps it from hitting one object twice within a phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using static MelneTia.Scenes.Sandbox;

namespace MelneTia.Objects.Projectiles
{
	internal class BoomerangProjectile : AnimatedProjectile
	{
        public Vector2 Direction;

        readonly List<Object2D> _possibleTargets;

	    private Object2D _target;
        private bool _attachedToTarget = false;
	    private bool _clearedList = false;

        float _speed = 7f;

	    float _lerpRate = .04f;

        int _fowardDuration = 50;

	    private readonly Hero _hero;

        readonly List<PossibleTargetInfo> _possibleTargetInfos;

	    public bool GoingFoward()
	    {
	        return _fowardDuration > 0;
	    }

        public List<Object2D> TargetsHit = new List<Object2D>();

		/// <summary>
		/// Movement is Direction (the normalized throw velocity) times _speed in VerifyMovement;
		/// the base receives velocity divided by 9.
		/// </summary>
		public BoomerangProjectile(Vector2 velocity, Hero hero, Vector2 position) : base(SkinManager.GetCurrentSkin().BoomerangTexture, velocity/9f, 3, new Point(12, 12))
        {
            Position = position;
		    animation.AddAnimationC("fire", 34, 30, 4, 6, Animation.LoopType.InfiniteLoop);
            animation.SetAnimation("fire", false);
            
            ignoredTypes.Add(typeof(Hero));
		    ignoreCollisionWith.Add(typeof(Hero));
		    Direction = velocity;
		    Direction.Normalize();

		    setOrigin(.4f, .5f);


            // Only objects existing at creation, with crossbowLock, within 600 of the start point
            // can ever be homed on.
            _possibleTargets = Self.objList
                .Where(c => c.crossbowLock && Vector2.Distance(c.Position, position) < 600).ToList();

		    _possibleTargetInfos = new List<PossibleTargetInfo>(_possibleTargets.Count);

		    _hero = hero;

		    var sound = SoundManager.PlaySceneSoundFX("LDH_CROSSBOW");
		    sound.setVolume(.55f);
        }

	    public float GetSpeed()
	    {
	        return _speed;
	    }

	    public void TurnClearedFlag()
	    {
	        _clearedList = true;
	    }

		public override void Update(GameTime gameTime)
		{
		    // Targets are picked and dropped only while the forward counter is positive.
		    if (_fowardDuration > 0)
		    {
                VerifyAttachment();

                VerifyDeattachment();
		    }

            VerifyDuration();

            // Large workaround to prevent crashes
            
            if(float.IsNaN(Position.X) || float.IsNaN(Position.Y))
                kill= true;

            VerifyMovement();

		    base.Update(gameTime);
		}

	    /// <summary>
	    /// Attaches to the lowest-scoring candidate that is alive, not yet hit, and within 250.
	    /// With no candidate, the previous target and attachment are kept.
	    /// </summary>
	    private void VerifyAttachment()
	    {
	        _possibleTargetInfos.Clear();

	        //Check of any object is close to the boomerang
	        foreach (var possible_target in _possibleTargets)
	        {
	            float distance = Vector2.Distance(Position, possible_target.Position);
                
                //Busca apenas objetos a 250 ou menos
	            if (possible_target.kill || distance > 250 || TargetsHit.Contains(possible_target))
	            {
	                continue;
	            }

                // Aim is measured to the candidate's collision-box center; the range check uses
                // its Position.
                Vector2 direction = possible_target.collisionBounds.Center.ToVector2() - Position;
                direction.Normalize();

                _possibleTargetInfos.Add(new PossibleTargetInfo
                {
                    DistanceFromObejct = distance,
                    DistanceFromNormal = Vector2.Distance(Direction, direction),
                    Target = possible_target

                });

            }

	        if(_possibleTargetInfos.Count == 0)
	            return;

            //The target is the one who has the smallest distance and is near the boomerang direction
            _possibleTargetInfos.Sort((ptia, ptib) => ptia.Score.CompareTo(ptib.Score));

	        _target = _possibleTargetInfos.First().Target;
	        _attachedToTarget = true;
        }

	    /// <summary>
	    /// Releases the lock when the target dies or moves past 260, just beyond the 250 pick-up
	    /// range; Direction then carries it straight on.
	    /// </summary>
	    private void VerifyDeattachment()
	    {
	        if (!_attachedToTarget)
	            return;

	        if (_target.kill || Vector2.Distance(Position, _target.Position) > 260)
	        {
	            _attachedToTarget = false;
	        }
	    }

	    private void VerifyDuration()
	    {
	        _fowardDuration--;

	        if (_fowardDuration < -600)
	        {
                // Workaround para bug se virar pro hero
	            kill = true;
	        }


            // Each return frame adds 0.05 to speed and 0.001 to the turn rate, so after 100 frames
            // these are 12 px per frame and 0.14. The hit list is emptied only once (never, after
            // TurnClearedFlag), letting enemies be hit again on the way back. It dies once closer
            // to the hero than one frame's travel.
            if (_fowardDuration <= 0)
            {
                if (!_clearedList)
                {
                    TargetsHit.Clear();
                    _clearedList = true;
                }

                _speed += .05f;
                _lerpRate += .001f;
                _target = _hero;
                collidesWithSolid = false;
                _attachedToTarget = true;

                if (Vector2.Distance(_target.Position, Position) < _speed)
                {
                    kill = true;
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
	        // If an IBoomerangable claims immunity, this returns before TargetsHit is updated, so
	        // that object can be touched again later.
	        if (otherObject is IBoomerangable)
	        {
                var boomerangable = (IBoomerangable) otherObject;

	            boomerangable.Interact(this);

	            if (boomerangable.GetBoomerangHurtImmunity(this))
	            {
	                return; // This bypasse the TargetHit List addition
	            }
            }

	        if (TargetsHit.Contains(otherObject))
	            return;

	        if (otherObject.isSolid)
	        {
	            _fowardDuration = 0;
	            Direction *= -1f;
	        }

	        // Releasing the hit target lets VerifyAttachment pick a different, not-yet-hit one
	        // next frame.
	        if (otherObject == _target)
	        {
	            _attachedToTarget = false;
	            _target = null;
	        }

	        TargetsHit.Add(otherObject);
	        base.OnCollide(otherObject);
        }

	    public override void OnCollide(Tile tile)
	    {
	        // Only the forward phase bounces off tiles; collidesWithSolid is off during the
	        // return.
	        if (_fowardDuration > 0)
	        {
	            _fowardDuration = 0;
	            Direction *= -1f;
	        }

            base.OnCollide(tile);
	    }

	    private void VerifyMovement()
	    {
	        if (!_attachedToTarget)
	        {
	            Position += Direction * _speed;
	            return;
	        }

	        Vector2 targetPosition = (_target.collisionBounds == Rectangle.Empty)
	            ? _target.Position
	            : _target.collisionBounds.Center.ToVector2();

	        Vector2 directionToTarget = targetPosition - Position;
	        directionToTarget.Normalize();

	        // Direction is lerped per component and not renormalized, so sharp turns also shorten
	        // the step. Example: Direction (1, 0) with the target directly behind at (-1, 0) and
	        // rate 0.04 gives (0.92, 0), moving 0.92 times speed.
	        Direction = new Vector2(MathHelper.Lerp(Direction.X, directionToTarget.X, _lerpRate),
	                                MathHelper.Lerp(Direction.Y, directionToTarget.Y, _lerpRate));


	        Position += Direction * _speed;
        }

	    public override void Detonate()
	    {
            //You can´t stop a spinning boomerang you dumbass
        }
	}

    public struct PossibleTargetInfo
    {
        public Object2D Target;
        public float DistanceFromNormal; // Actually its the distance to a normal vector
        public float DistanceFromObejct;

        /// <summary>
        /// Lower wins: distance times the squared gap between Direction and the unit vector to the
        /// candidate. Example: 200 away with a gap of 0.1 scores 2, beating 50 away with a gap of
        /// 0.5, which scores 12.5.
        /// </summary>
        public float Score => DistanceFromObejct*(float) Math.Pow(DistanceFromNormal, 2d);
    }
}
