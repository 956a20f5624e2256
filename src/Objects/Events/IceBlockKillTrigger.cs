/*
 * Acts as a repeatable hazard while all its comma-separated switches are on: it releases a
 * MinecartHero, removes other non-hero objects that touch it, and hurts the hero by 4. A surviving
 * hero is hidden and held still for 120 updates, then moved to a named marker's centre. At that
 * point each melting ice block recorded at Initialize is removed and rebuilt from its saved
 * position and contents. A hero who dies is killed and ignored from then on.
 */
namespace MelneTia.Objects.Events;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Music.ScriptedEvents;

class IceBlockKillTrigger : EventTrigger
{
    const int TotalDramaticTime = 120;
    public Rectangle area;
    Hero _hero;
    bool _damagingHero;
    bool _ignoreHero       = false;
    List<Switch> _conditions;
    private int _countToReleaseHero;
    private List<MeltingIce> _meltingIces;
    private List<string> _meltingIcesContent;
    private List<Vector2> _meltingIcesPos;
    private Vector2 _respawnPoint;
    private string _spawnPointName;
    public IceBlockKillTrigger(Rectangle area, string condition, bool ignoreHero, string spawnPointName) : base (area, true)
    {
        this.area = area;
        Console.WriteLine("Inicializou");

        _spawnPointName = spawnPointName;

        _conditions = new List<Switch>();
        // An empty condition string gives an empty list, which OnCollide treats as always met.
        if (condition != "")
        {
            string[] separatedConditions = condition.Split(',');
            foreach (string cond in separatedConditions)
            {
                _conditions.Add(SwitchManager.local.GetSwitch(cond));
            }
        }
        _ignoreHero          = ignoreHero;
        ignoreCollisionWith.Add(typeof(DedSword));
        ignoreCollisionWith.Add(typeof(CustomMarker));
        ignoreCollisionWith.Add(typeof(KillTrigger));
        ignoreCollisionWith.Add(typeof(RiverKillTrigger));
        ignoreCollisionWith.Add(typeof(ContinousSoundSource));
        ignoreCollisionWith.Add(typeof(MinecartPath));
        ignoreCollisionWith.Add(typeof(AchievementCoin));
        ignoreCollisionWith.Add(typeof(CartObstacle));
        ignoreCollisionWith.Add(typeof(CameraArea));
        ignoreCollisionWith.Add(typeof(Inverter));
        ignoreCollisionWith.Add(typeof(InvisibleWall));
        ignoreCollisionWith.Add(typeof(Boost));

        _hero = Sandbox.Self.hero;
     }

    public override void Initialize()
    {
        base.Initialize();
        _meltingIces = Sandbox.Self.GetObjects<MeltingIce>();
        _meltingIcesPos = new List<Vector2>();
        _meltingIcesContent = new List<string>();
        for (int i = 0; i < _meltingIces.Count; i++)
        {
            _meltingIcesPos.Add(_meltingIces[i].Position);
            _meltingIcesContent.Add(_meltingIces[i].GetContents());
        }

        var markers = Sandbox.Self.GetObjects<CustomMarker>();
        // Uses the first marker whose name matches; First throws if none does.
        _respawnPoint = markers.Where(cm => cm.name == _spawnPointName).First().area.Center.ToVector2();

    }
    public override void Update(GameTime gameTime)
    {

        if (Sandbox.Self.hero.collisionBounds.Intersects(area))
        {
            OnCollide(Sandbox.Self.hero);
        }
        HoldHero();
        base.Update(gameTime);
    }
    private void LockHero()
    {


        // The hit comes before the HP check, so the HP left after it decides between the hold and
        // death.
        _hero.Hurt(4, Rectangle.Empty, false);


        if (_hero.currentHP > 0)
        {
            _damagingHero = true;
            _hero.LockHero();
            _hero.IgnoreHeroBlink = true;
            _hero.animation.alpha = 0f;
            _countToReleaseHero = TotalDramaticTime;
        }
        else
        {
            _ignoreHero = true;
            _hero.kill = true;
        }
        // A DedSword is added in both outcomes.
        Sandbox.Self.AddObject(new DedSword(_hero));
    }
    private void UnlockHero()
    {
        foreach (var cond in _conditions) {
            // A condition named camera_3 is turned off and the camera_2 switch turned on; while
            // camera_3 stays off, OnCollide here returns early.
            if (cond._name == "camera_3") {
                cond._value = false;
                SwitchManager.local.SetSwitch("camera_2", true);
            }
        }
        
        _hero.Position = _respawnPoint;
        
        // The old ices and anything they spawned are removed before new ones are built from the
        // lists filled in Initialize, so the list again holds the live blocks.
        foreach (var spawnedIce in _meltingIces)
        {
            spawnedIce.KillSpawnedMonster();
            spawnedIce.kill = true;
        }
        _meltingIces.Clear();
        for (int i=0; i < _meltingIcesPos.Count; i++) 
        {
            MeltingIce spawnedIce = new MeltingIce(_meltingIcesContent[i], _meltingIcesPos[i], "", true);
            spawnedIce.Position = _meltingIcesPos[i];
            Sandbox.Self.AddObject(spawnedIce);
            _meltingIces.Add(spawnedIce);
        }

        _hero.UnlockHero();
        _hero.IgnoreHeroBlink = false;
        _hero.animation.alpha = 1f;
        _hero.CalculateCollisionBounds();
        _countToReleaseHero = 0;
        _hero.BlinkHero(135);
        _hero.OnWater = false;
        _hero.ChangeState("idle");
        _damagingHero = false;
    }


    private void HoldHero()
    {
        if (!_damagingHero)
        {
            return;
        }
        // The check reads the value before the decrement. Starting from 120, the calls that see
        // 120 down to 2 zero the velocity, and the call that sees 1 leaves 0 without doing so. The
        // 121st call, counting the frame of the hit, unlocks.
        if (_countToReleaseHero-- <= 0)
        {
            UnlockHero();
        }
        else
        if (_countToReleaseHero > 0)
        {
            _hero.Velocity = Vector2.Zero;
        }
    }
    public override void OnCollide(Object2D otherObject)
    {
        foreach (var switches in _conditions)
        {
            // Every listed switch must be on; one that is off skips the whole collision.
            if (!switches.value) return;
        }
        if ( otherObject is MinecartHero)
        {
            (otherObject as MinecartHero).ReleaseHero(otherObject.Position.X, true, true);
        }
        else
        if (otherObject is Hero)
        {            
            // Checking _damagingHero keeps a second overlap during the hold, from Update or
            // elsewhere, from hurting the hero again.
            if (!_ignoreHero && !_damagingHero)
            {
                _hero = otherObject as Hero;
                LockHero();
            }
        }
        else
        {
            // In world 1 stage 1, a Snake touching the area also fires the CobraNoBuraco scripted
            // event before it is removed.
            if (Sandbox.Self.currentStage == 1 && Sandbox.Self.currentWorld == 1)
            {
                if (otherObject is Snake)
                {
                     CobraNoBuracoEvent.CobraNoBuraco();   
                }
            }

            base.OnCollide(otherObject);
            otherObject.kill = true;
        }

    }
}
