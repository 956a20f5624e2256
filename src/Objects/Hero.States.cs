using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects.Consumables;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using static MelneTia.Core.KeyAction;

namespace MelneTia.Objects
{
    partial class Hero
    {
        static readonly HashSet<string> freeStates = new HashSet<string> { "idle", "idle_almost_fall", "walk", "take_cover", "pushing",
            "jump", "falling", "attack", "attack2", "attack3", "hurt", "dash", "slide" };

        #region Comandos
        bool Down(Command command)
        {
            return Controller.KeyDown(command);
        }

        bool Pressed(Command command)
        {
            return Controller.KeyPressed(command);
        }

        bool Buffered(Command command)
        {
            if (!Controller.KeyPressedBuffered(command))
                return false;
            Controller.ClearCommandBuffer(command);
            return true;
        }

        int InputX()
        {
            return (Down(Command.RIGHT) ? 1 : 0) - (Down(Command.LEFT) ? 1 : 0);
        }
        #endregion

        int FacingDir
        {
            get { return animation.flippedHorizontally ? -1 : 1; }
        }

        bool IsFree()
        {
            return freeStates.Contains(currentState.name);
        }

        void Move(int dir)
        {
            float speed = WalkSpeed * movespeedModifier * (slowed ? 0.5f : 1f);
            if (dir != 0)
                animation.flippedHorizontally = dir < 0;
            Velocity.X = onIce ? MathHelper.Lerp(Velocity.X, dir * speed, 0.04f) : dir * speed;
        }

        void StopOnGround()
        {
            if (OnGround)
                Velocity.X = onIce ? MathHelper.Lerp(Velocity.X, 0, 0.04f) : 0;
        }

        bool NearEdge()
        {
            int x = animation.flippedHorizontally ? collisionBounds.Left : collisionBounds.Right - 1;
            return !Sandbox.Self.PointCast(new Point(x, collisionBounds.Bottom + 2));
        }

        void Jump()
        {
            Velocity.Y = -JumpSpeed * (slowed ? 0.6f : 1f);
            jumped = true;
            SoundManager.PlaySound("heroJump", false, ChannelGroupManager.SceneFX);
            ChangeState("jump", true);
        }

        // Acoes que partem do chao e do ar; true quando mudaram o estado
        bool StartActions()
        {
            Rectangle ladder;
            if (canAttack && Pressed(Command.ATTACK))
            {
                StartAttack("attack");
                return true;
            }
            if (OnGround && Down(Command.DEFEND))
            {
                ChangeState(Down(Command.UP) ? "defense_up" : "defense");
                return true;
            }
            if (isDashAvaible && dashCooldown == 0 && (OnGround || CanAirDash) && Pressed(Command.DASH))
            {
                if (!OnGround)
                    CanAirDash = false;
                ApplyGravity = false;
                ChangeState("dash", true);
                return true;
            }
            if (isHookshotAvaible && HookshotInstance == null && hookshotCooldown == 0 && (OnGround || isAirHookshotUpgradeAvaiable) && Buffered(Command.HOOKSHOT))
            {
                Vector2 direction = new Vector2(FacingDir, Down(Command.UP) ? -1 : 0);
                direction.Normalize();
                HookshotInstance = new Hookshot(direction, 8f, Position, new Vector2(FacingDir * 8, -6));
                ChangeState("hookshot", true);
                return true;
            }
            if (isBoomerangAvaible && Sandbox.Self.GetObjects<BoomerangProjectile>().Count == 0 && Buffered(Command.CROSSBOW))
            {
                Vector2 direction = new Vector2(FacingDir, Down(Command.UP) ? -1 : 0) * 9f;
                Sandbox.Self.AddObject(new BoomerangProjectile(direction, this, Position + new Vector2(FacingDir * 12, -4)));
                ChangeState("crossbow", true);
                return true;
            }
            if (isInvisibilityPotionAvaible && EtherealCounter == 0 && Buffered(Command.INVIS_POTION) && SpendEnergy(2))
                EtherealCounter = 300;
            if (Buffered(Command.USE_POTION))
                UseConsumable();
            if (Pressed(Command.SELECT))
                firstItemSelected = !firstItemSelected;
            if (Down(Command.UP) && Sandbox.Self.PointCastStairs(collisionBounds.Center, out ladder)
                || OnGround && Down(Command.DOWN) && Sandbox.Self.PointCastStairs(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 4), out ladder))
            {
                ApplyGravity = false;
                ignoresSemiSolid = true;
                Velocity = Vector2.Zero;
                Position.X = ladder.Center.X;
                if (Down(Command.DOWN))
                    Position.Y += 4;
                Controller.ClearCommandBuffer(Command.JUMP);
                ChangeState("stairs");
                return true;
            }
            if ((OnGround || !jumped && heroOnGroundInThePast.Contains(true)) && Buffered(Command.JUMP))
            {
                Jump();
                return true;
            }
            return false;
        }

        bool SpendEnergy(int cost)
        {
            if (energy < cost)
            {
                Sandbox.Self.hud.heroHud.MissingEnergy(cost);
                return false;
            }
            energy -= cost;
            return true;
        }

        void UseConsumable()
        {
            SaveInfo info = Save.StageSave.saveInfo;
            Consumable item = firstItemSelected ? info.itemSlot1 : info.itemSlot2;
            if (item == null)
                return;
            item.OnConsume();
            if (firstItemSelected)
                info.itemSlot1 = null;
            else
                info.itemSlot2 = null;
        }

        #region Estados
        void UpdateGround()
        {
            if (!OnGround)
            {
                ChangeState("falling");
                return;
            }
            jumped = false;
            canDoubleJump = true;
            CanAirDash = true;
            if (StartActions())
                return;

            int dir = InputX();
            if (currentState.name == "pushing")
            {
                Move(dir);
                if (dir == 0)
                    ChangeState("idle");
                return;
            }
            if (isFireBallAvaible && attackCharge >= ChargeTime)
            {
                Velocity.X = 0;
                ChangeState("fire_charge");
                return;
            }
            if (Down(Command.DOWN))
            {
                StopOnGround();
                ChangeState("take_cover");
                return;
            }
            Move(dir);
            if (dir != 0)
                ChangeState("walk");
            else
                ChangeState(NearEdge() ? "idle_almost_fall" : "idle");
        }

        void UpdateJump()
        {
            if (OnGround && Velocity.Y >= 0)
            {
                UpdateGround();
                return;
            }
            if (StartActions())
                return;
            if (isDoubleJumpAvaible && canDoubleJump && Buffered(Command.JUMP))
            {
                canDoubleJump = false;
                Jump();
                return;
            }
            if (jumped && !Down(Command.JUMP) && Velocity.Y < -2f)
                Velocity.Y = -2f;
            Move(InputX());
            ChangeState(Velocity.Y < 0 ? "jump" : "falling");
        }

        void StartAttack(string attack)
        {
            hitObjects.Clear();
            comboQueued = false;
            StopOnGround();
            SoundManager.PlaySound("heroSword", false, ChannelGroupManager.SceneFX);
            ChangeState(attack, true);
        }

        void UpdateAttack()
        {
            if (OnGround)
                StopOnGround();
            else
                Move(InputX());

            int frame = animation.currentFrame;
            if (frame >= 1 && frame <= 2)
            {
                swordBounds.Add(new Rectangle(animation.flippedHorizontally ? collisionBounds.Left - 26 : collisionBounds.Right, collisionBounds.Top + 6, 26, collisionBounds.Height - 6));
                HitWithSword();
            }
            if (frame >= 1 && canAttack && Pressed(Command.ATTACK))
                comboQueued = true;

            if (animation.animationEnded)
            {
                SaveInfo info = Save.StageSave.saveInfo;
                if (comboQueued && currentState.name == "attack" && info.hasCombo)
                    StartAttack("attack2");
                else if (comboQueued && currentState.name == "attack2" && info.hasSecondCombo)
                    StartAttack("attack3");
                else
                    ChangeState(OnGround ? "idle" : "falling");
            }
        }

        // Inimigos apanham pelo Hurt; o que reage a espada, inimigo ou não, pelo ISwordable. Uma vez por golpe.
        void HitWithSword()
        {
            List<Object2D> objList = Sandbox.Self.objList;
            for (int i = 0; i < objList.Count; i++)
            {
                Object2D obj = objList[i];
                if (obj == this || obj.kill || hitObjects.Contains(obj))
                    continue;
                foreach (Rectangle sword in swordBounds)
                {
                    if (!sword.Intersects(obj.collisionBounds))
                        continue;
                    if (obj is Enemy)
                    {
                        if ((obj as Enemy).Hurt((int)(2 * damageDealtFactor), sword))
                            hitAnEnemy = true;
                        hitObjects.Add(obj);
                    }
                    if (obj is ISwordable)
                    {
                        (obj as ISwordable).HitBySword();
                        hitObjects.Add(obj);
                    }
                    break;
                }
            }
        }

        void UpdateFireCharge()
        {
            if (!OnGround)
            {
                ChangeState("falling");
                return;
            }
            Velocity.X = 0;
            if (Down(Command.ATTACK))
                return;

            bool big = Save.StageSave.saveInfo.hasBigFireball && attackCharge >= BigChargeTime;
            if (!SpendEnergy(big ? 2 : 1))
            {
                ChangeState("idle");
                return;
            }
            Vector2 velocity = new Vector2(FacingDir * 5f, 0);
            HeroFireball fireball = big ? new HeroFireballLarge(velocity) : new HeroFireball(velocity, 2);
            fireball.Position = Position + new Vector2(FacingDir * 16, -2);
            fireball.animation.flippedHorizontally = animation.flippedHorizontally;
            Sandbox.Self.AddObject(fireball);
            ChangeState("fire_shot", true);
        }

        void UpdateOneShot()
        {
            StopOnGround();
            if (animation.animationEnded)
                ChangeState(OnGround ? "idle" : "falling");
        }

        void UpdateDefense()
        {
            Velocity.X = 0;
            if (!OnGround)
            {
                ChangeState("falling");
                return;
            }
            if (!Down(Command.DEFEND))
            {
                ChangeState("idle");
                return;
            }
            int dir = InputX();
            if (dir != 0)
                animation.flippedHorizontally = dir < 0;
            ChangeState(Down(Command.UP) ? "defense_up" : "defense");
            if (currentState.name == "defense_up")
                shieldBounds = new Rectangle(collisionBounds.Left - 4, collisionBounds.Top - 8, collisionBounds.Width + 8, 10);
            else
                shieldBounds = new Rectangle(animation.flippedHorizontally ? collisionBounds.Left - 6 : collisionBounds.Right - 2, collisionBounds.Top + 2, 8, collisionBounds.Height - 4);
        }

        void UpdateDash()
        {
            Velocity = new Vector2(FacingDir * DashSpeed, 0);
            if (OnGround && Buffered(Command.JUMP))
            {
                dashCooldown = 20;
                Jump();
                return;
            }
            if (stateTimer >= 14 || (animation.flippedHorizontally ? hitLeftSolid : hitRightSolid))
            {
                dashCooldown = 20;
                Velocity.X = FacingDir * WalkSpeed;
                ChangeState(OnGround ? "idle" : "falling");
            }
        }

        void UpdateHookshot()
        {
            if (HookshotInstance == null)
            {
                EndHookshot();
                return;
            }
            if (currentState.name == "hookshot")
                StopOnGround();
        }

        void EndHookshot()
        {
            ApplyGravity = true;
            if (currentState.name.Contains("hookshot"))
                ChangeState(OnGround ? "idle" : "falling");
        }

        void UpdateStairs()
        {
            Velocity = Vector2.Zero;
            Rectangle ladder;
            if (!Sandbox.Self.PointCastStairs(new Point(collisionBounds.Center.X, collisionBounds.Bottom - 2), out ladder)
                && !Sandbox.Self.PointCastStairs(collisionBounds.Center, out ladder))
            {
                if (Down(Command.UP))
                    Velocity.Y = -2f;
                ChangeState(OnGround ? "idle" : "falling");
                return;
            }
            // No teclado o pulo e a seta para cima: subindo a escada nao se pula
            if (Down(Command.UP))
                Controller.ClearCommandBuffer(Command.JUMP);
            else if (Buffered(Command.JUMP))
            {
                ChangeState("falling");
                Move(InputX());
                Jump();
                return;
            }
            int dy = (Down(Command.DOWN) ? 1 : 0) - (Down(Command.UP) ? 1 : 0);
            if (dy > 0 && OnGround && !Sandbox.Self.PointCastStairs(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 4)))
            {
                ChangeState("idle");
                return;
            }
            Position.X = ladder.Center.X;
            Position.Y += dy * ClimbSpeed;
            ChangeState(dy != 0 ? "stairs_move" : "stairs");
        }

        void UpdateSwimming()
        {
            if (!OnWater)
            {
                ChangeState(OnGround ? "idle" : "falling");
                return;
            }
            jumped = false;
            canDoubleJump = true;
            CanAirDash = true;
            int dir = InputX();
            if (dir != 0)
                animation.flippedHorizontally = dir < 0;
            Velocity.X = dir * SwimSpeed;

            bool headUnderwater = Sandbox.Self.PointCastWater(new Point(collisionBounds.Center.X, collisionBounds.Top));
            // Com a cabeca na superficie (a agua acaba logo acima dela) o pulo tira o heroi da agua
            if (Buffered(Command.JUMP))
                Velocity.Y = Sandbox.Self.PointCastWater(new Point(collisionBounds.Center.X, collisionBounds.Top - 8)) ? -2.5f : -JumpSpeed * 0.8f;
            // Sem o escudo melhorado o heroi nao mergulha: boia de volta para a superficie
            if (isShieldUpgradeAvaible)
                Velocity.Y += (Down(Command.DOWN) ? 0.1f : 0f) - (Down(Command.UP) ? 0.1f : 0f);
            else if (headUnderwater)
                Velocity.Y -= 0.35f;
        }

        void UpdateRespirando()
        {
            Velocity.X = 0;
            if (!OnWater)
                ChangeState(OnGround ? "idle" : "falling");
            else if (getAir <= 0)
                ChangeState("swimming");
        }

        void UpdateSlide()
        {
            if (!sliding)
            {
                ChangeState(OnGround ? "idle" : "falling");
                return;
            }
            if (Buffered(Command.JUMP))
                Jump();
        }

        void UpdateHurt()
        {
            if (OnGround)
                Velocity.X *= 0.9f;
            if (stateTimer > 20 && (OnGround || OnWater))
                ChangeState("idle");
        }

        void UpdateStun()
        {
            StopOnGround();
            if (StunCounter <= 0)
                ChangeState("idle");
        }

        void UpdateMorte()
        {
            Velocity.X = 0;
            if (animation.animationEnded)
                animation.SetAnimation("ded");
        }

        void UpdateTalk()
        {
            StopOnGround();
            if (!talkUntilUnlock && Sandbox.Self.GetObjects<Textbox>().Count == 0)
                ChangeState("idle");
        }

        void UpdateCollecting()
        {
            StopOnGround();
            if (stateTimer < 90)
                return;
            Item item = collectingItem;
            collectingItem = null;
            if (item != null)
            {
                if (item.onCollectSwitch != null)
                    item.onCollectSwitch.value = true;
                item.OnCollect?.Invoke();
                item.kill = true;
            }
            animation.flip = PreCollectingItemOrientation;
            ChangeState("idle");
        }

        // Entrando/saindo por uma porta: espera parado ate a porta (ou a cutscene) liberar
        void UpdateDoor()
        {
            Velocity.X = 0;
            if (animation.animationEnded)
                ChangeState("idle_locked");
        }

        void UpdateStill()
        {
        }

        // Pose de cutscene: segura o heroi enquanto a cutscene dura
        void UpdateCutscenePose()
        {
            if (!CutSceneManager.onCutScene)
                ChangeState(OnGround ? "idle" : "falling");
        }
        #endregion
    }
}
