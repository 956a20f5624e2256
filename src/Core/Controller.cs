/*
 * Gathers keyboard, mouse and gamepad state once per frame and answers input queries for the rest
 * of the game. Update must run each frame before any query. It shifts each current snapshot into
 * its previous slot and then reads new ones, and every pressed or released test compares the two.
 * Named commands go through the actions map, which pairs a keyboard binding with a gamepad
 * binding, and any query that matches records in currentInput which device was used. Update also
 * ticks the registered buffered commands and counts down the rumble durations set by the
 * VibrateController overloads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Runtime.Serialization;
using MelneTia.Engine.Core;
using MelneTia.Scenes;

namespace MelneTia.Core
{
  /// <summary>
  /// Main Controller class.
  /// </summary>
  [DataContract]
  public static class Controller
  {
    // Describes where the current input is coming from.
    public enum InputType
    {
      /// <summary>
      /// CONTROLLER is also the starting value of currentInput, so the gamepad is assumed until a
      /// keyboard query matches.
      /// </summary>
      CONTROLLER=0,
      KEYBOARD=1
    }
    
    /// <summary>
    /// Maps each command to its key and gamepad binding. Every command passed to the
    /// KeyAction.Command overloads, IsBackPressed, IsSelectPressed or IsLevelSelectPresed must be
    /// present, since the dictionary indexer throws KeyNotFoundException for a missing key.
    /// InitializeDefaultKeys replaces the whole dictionary.
    /// </summary>
    [DataMember]
    public static Dictionary<KeyAction.Command, KeyGamePadCommand> actions = new Dictionary<KeyAction.Command, KeyGamePadCommand>();
    /// <summary>
    /// Holds only commands added through RegisterBufferedCommand. Update ticks each one per frame,
    /// and the buffered query and clear methods index it directly, so asking for an unregistered
    /// command throws.
    /// </summary>
    private static Dictionary<KeyAction.Command, BufferedCommand> _bufferedCommands = new Dictionary<KeyAction.Command, BufferedCommand>();
    /// <summary>
    /// Each pair is a previous and a current snapshot. Update copies current into previous before
    /// reading the device, so the pair spans the last two Update calls.
    /// </summary>
    public static KeyboardState previousKeyboardState, currentKeyboardState;
    public static MouseState previousMouseState, currentMouseState;
    public static GamePadState previousGamepad, currentGamepad;
    /// <summary>
    /// The queries in this class change it only through SetCurrentInputType, so it keeps its value
    /// during cutscenes.
    /// </summary>
    public static InputType currentInput = InputType.CONTROLLER;

    /// <summary>
    /// Registers a command to the command buffer
    /// </summary>
    /// <param name="command">Command to be registered</param>
    /// <param name="bufferDuration">Frames to keep the command in the buffer</param>
    public static void RegisterBufferedCommand(KeyAction.Command command, int bufferDuration)
    {
      // Dictionary.Add throws ArgumentException if the command is already registered, so each
      // command can be registered only once.
      _bufferedCommands.Add(command, new BufferedCommand(command, bufferDuration));
    }

    /// <summary>
    /// Sizes both rumble arrays and caps every player loop. With the value 1 only PlayerIndex.One
    /// is processed, and the overloads taking a PlayerIndex need an index below it or the array
    /// access throws.
    /// </summary>
    static int maxPlayers = 1;
    /// <summary>
    /// Remaining rumble time per player for each motor, counted down in UpdateVibration by
    /// VibrationDecayFactor on each call.
    /// </summary>
    static float[] leftVibration = new float[maxPlayers];
    static float[] rightVibration = new float[maxPlayers];

    public static void VibrateController(float duration)
    {
      // The early return relies on AllPlayers being in ascending order: once one index reaches
      // maxPlayers, every later one does too.
      foreach(var player in AllPlayers)
      {
        if((int)player >= maxPlayers)
          return;
          
        VibrateController(player, duration);
      }
    }
    
    public static void VibrateController(float leftDuration, float rightDuration)
    {
      foreach (var player in AllPlayers)
      {
        if ((int)player >= maxPlayers)
          return;

        VibrateController(player, leftDuration, rightDuration);
      }
    }
    
    /// <summary>
    /// Overwrites rather than adds, so a new shorter rumble cuts an ongoing longer one short.
    /// </summary>
    public static void VibrateController(PlayerIndex playerIndex, float leftDuration, float rightDuration)
    {
      leftVibration[(int)playerIndex] = leftDuration;
      rightVibration[(int)playerIndex] = rightDuration;
    }

    public static void VibrateController(PlayerIndex playerIndex, float duration)
    {
      leftVibration[(int)playerIndex] = duration;
      rightVibration[(int)playerIndex] = duration;
    }
    
    private static List<PlayerIndex> allPlayers;
    
    public static List<PlayerIndex> AllPlayers
    {
      get
      {
        // Built once on first use and then reused. The order One to Four matters to the loops that
        // return at the first index past maxPlayers.
        if(allPlayers == null)
        {
          // Cache the enum names
          allPlayers = new List<PlayerIndex>();
          allPlayers.Add(PlayerIndex.One);
          allPlayers.Add(PlayerIndex.Two);
          allPlayers.Add(PlayerIndex.Three);
          allPlayers.Add(PlayerIndex.Four);
        }
          
        return allPlayers;
      }
    }
    
    /// <summary>
    /// Amount subtracted from each positive duration on every UpdateVibration call. For example, a
    /// duration of 10 with factor 1 rumbles for 10 calls (10 down to 0), while factor 2 gives 5
    /// calls (10, 8, 6, 4, 2).
    /// </summary>
    public static int VibrationDecayFactor = 1;
    
    /// <summary>
    /// Runs at the end of Update, so durations count Update calls; gameTime is not read.
    /// </summary>
    public static void UpdateVibration(GameTime gameTime)
    {
      foreach(var _i in AllPlayers)
      {
        var i = (int)_i;
        
        if (i >= maxPlayers)
        return;
        
        // With vibration turned off in the options the motors are zeroed, but the stored durations
        // are not decremented, so they remain and rumble resumes when the option is turned back
        // on.
        if (!Save.CurrentOptions.usesVibration)
        {
          GamePad.SetVibration((PlayerIndex)i, 0, 0);
          continue;
        }

        // Pausing works the same way: the motors stop and the countdown freezes, so rumble picks
        // up where it left off after unpausing. A null Sandbox.Self skips this check.
        if(Sandbox.Self != null && Sandbox.Self.paused)
        {
         GamePad.SetVibration(i, 0, 0);
         continue;
        }

        // Both motors rumble while either duration is positive, and a duration can end below zero.
        // For example, 2.5 with factor 1 runs 2.5, 1.5, 0.5 and ends at -0.5, giving three
        // rumbling calls before the else branch stops the motors.
        if (leftVibration[i] > 0 || rightVibration[i] > 0)
        {
          if (leftVibration[i] > 0)
          {
            leftVibration[i] -= 1 * Controller.VibrationDecayFactor;
          }
          if (rightVibration[i] > 0)
          {
            rightVibration[i] -= 1 * Controller.VibrationDecayFactor;
          }
            
          // Intensity is not taken from the durations: each motor gets a fresh random strength
          // between 0.5 and 1 on every call.
          GamePad.SetVibration((PlayerIndex)i, (float)RNG.NextDouble(0.5, 1), (float)RNG.NextDouble(0.5, 1));
        }
        else
        {
          GamePad.SetVibration((PlayerIndex)i, 0, 0);
        }
      }
    }
    
    /// <summary>
    /// The getter reads the snapshot taken in Update, while the setter moves the cursor at once;
    /// the new position shows in MouseX only after the next Update.
    /// </summary>
    public static int MouseX { get { return currentMouseState.X; } set { Mouse.SetPosition(value, currentMouseState.Y); } }
    public static int MouseY { get { return currentMouseState.Y; } set { Mouse.SetPosition(currentMouseState.X, value); } }
    
    public static Vector2 MousePosition
    {
      get
      {
        Vector2 newMousePos = new Vector2(MouseX, MouseY);
        // Converts window pixels into the virtual resolution space by subtracting the viewport's
        // top-left offset and then applying the inverse of the resolution matrix. For example,
        // with a viewport at (0, 0) and a transform that doubles coordinates, window point (400,
        // 300) becomes (200, 150).
        return Vector2.Transform(newMousePos - new Vector2(HeroGame.Self.GraphicsDevice.Viewport.X, HeroGame.Self.GraphicsDevice.Viewport.Y), Matrix.Invert(IndependentResolutionRendering.Resolution.GetTransformationMatrix()));
      }
      
      set
      {
        // The setter does no inverse conversion: the value goes straight to Mouse.SetPosition in
        // window pixels, so reading MousePosition back can give a different vector.
        Mouse.SetPosition((int)value.X, (int)value.Y);
      }
    }
    
    public static Vector2 PrintedMousePosition
    {
      get
      {
        Vector2 location = MousePosition;
        return location;
      }
    }
    
    public static Vector2 LastMousePosition
    {
      get
      {
        // Raw window coordinates from the previous snapshot, not converted the way MousePosition
        // is.
        return new Vector2(previousMouseState.X, previousMouseState.Y);
      }
    }
    
    public static Vector2 MouseDelta
    {
      get
      {
        // Raw movement since the last Update, in window pixels. For example, previous (100, 90)
        // and current (120, 80) give (20, -10).
        return new Vector2(currentMouseState.X, currentMouseState.Y) - new Vector2(previousMouseState.X, previousMouseState.Y); 
      }
    }

    /// <summary>
    /// Updates the device state.
    /// </summary>
    /// <param name="gameTime">The current GameTime.</param>
    public static void Update(GameTime gameTime)
    {
      // Save the state
      previousGamepad = currentGamepad;
      // These copies must come before any read below. If they came after, previous would equal
      // current and every pressed or released test would fail.
      previousKeyboardState = currentKeyboardState;
      previousMouseState = currentMouseState;

      //we will only attempt to update our input if our game window is active
      if (HeroGame.Self.IsActive)
      {
        // Capture the current state
        currentMouseState = Mouse.GetState();
      }

      // Control should be used normally
      if (!CutSceneManager.onCutScene)
      {
        // Only PlayerIndex.One is read, matching maxPlayers. When the window is inactive nothing
        // is read, so after one frame previous equals current and no press or release edges are
        // reported.
        if (HeroGame.Self.IsActive)
        {
          // Capture the current state
          currentGamepad = GamePad.GetState(PlayerIndex.One);
        }

        // Any exception from reading the keyboard is swallowed, which leaves the keyboard snapshot
        // from the last successful read.
        try
        {
          //also, if you try to get any device state while the game is inactive,
          //the system will actually take focus, so these devices will only be read
          //while the game window is active.
          if (HeroGame.Self.IsActive)
          {
            // Capture the current state
            currentKeyboardState = Keyboard.GetState();
          }
        }
        catch (Exception)
        {

        }
      }
      else // Pause control input while on a cutscene
      {
        // During a cutscene the gamepad becomes an empty state with nothing pressed, but the
        // keyboard snapshot is kept as it was. After one frame KeyPressed and KeyReleased on keys
        // stop firing, while KeyDown still reports keys that were held when the cutscene began.
        currentGamepad = new GamePadState();
      }

      //update the states of our buffered commands
      foreach (var kvp in _bufferedCommands)
        kvp.Value.Update();

      // Rumble runs after input is read each frame, using the counters set by VibrateController.
      UpdateVibration(gameTime);
    }

    /// <summary>
    /// Determines if the key is released.
    /// </summary>
    /// <param name="key">The key to test.</param>
    /// <returns>True if the key is released this frame and was pressed last frame, otherwise returns false.</returns>
    public static bool KeyReleased(Keys key)
    {
      // Edge test: true only on the frame where the key goes from down to up, so it fires once per
      // release.
      if (currentKeyboardState.IsKeyUp(key) && previousKeyboardState.IsKeyDown(key))
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Determines if the key is released.
    /// </summary>
    /// <param name="key">The key to test.</param>
    /// <returns>True if the key is released this frame and was pressed last frame, otherwise returns false.</returns>
    public static bool KeyReleased(KeyAction.Command command)
    {
      // The gamepad binding is checked first, so when both devices release on the same frame the
      // input type is recorded as CONTROLLER.
      if (actions[command].gamePadAction.Released())
      {
        SetCurrentInputType(InputType.CONTROLLER);
        return true;
      }
      else if (actions[command].keyAction.Released())
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      return false;
    }
    public static void SetCurrentInputType(InputType type)
    {
      // Ignored during cutscenes, so currentInput keeps the device last used before the cutscene.
      if(!CutSceneManager.onCutScene)
        currentInput = type;
    }
    /// <summary>
    /// Determines if the key is pressed.
    /// </summary>
    /// <param name="key">The key to test.</param>
    /// <returns>True if the key is pressed this frame and not pressed last frame, otherwise returns false.</returns>
    public static bool KeyPressed(Keys key)
    {
      // True only on the frame the key goes from up to down, so holding it does not repeat.
      if (currentKeyboardState.IsKeyDown(key) && previousKeyboardState.IsKeyUp(key))
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Determines if the key is pressed.
    /// </summary>
    /// <param name="key">The key to test.</param>
    /// <returns>True if the key is pressed this frame and not pressed last frame, otherwise returns false.</returns>
    public static bool KeyPressed(KeyAction.Command command)
    {
      // Same order as KeyReleased: gamepad first, then keyboard.
      if (actions[command].gamePadAction.Pressed())
      {
        SetCurrentInputType(InputType.CONTROLLER);
        return true;

      }
      else if (actions[command].keyAction.Pressed())
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }

      return false;
    }
    /// <summary>
    /// Returns if the key is down.
    /// </summary>
    /// <param name="key">The key to be tested.</param>
    /// <returns>True if the key is down, otherwise return false.</returns>
    public static bool KeyDown(Keys key)
    {
      // Unlike the edge tests, this is true on every frame the key is held, and each true result
      // sets the input type again.
      if (currentKeyboardState.IsKeyDown(key))
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
         
      }
      return false;
    }
    
    /// <summary>
    /// Returns if the key is down.
    /// </summary>
    /// <param name="key">The key to be tested.</param>
    /// <returns>True if the key is down, otherwise return false.</returns>
    public static bool KeyDown(KeyAction.Command command)
    {
      if (actions[command].gamePadAction.IsDown())
      {
        SetCurrentInputType(InputType.CONTROLLER);
        return true;
      }
      else if (actions[command].keyAction.IsDown())
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      
      return false;
    }
    
    /// <summary>
    /// Returns whether the specified command has been pressed (is considered "in the buffer") or not.
    /// </summary>
    public static bool KeyPressedBuffered(KeyAction.Command command)
    {
      // Requires the command to have been registered with RegisterBufferedCommand, because the
      // dictionary indexer throws otherwise.
      return _bufferedCommands[command].CommandPressed();
    }
    
    /// <summary>
    /// Clears the command from the buffer if it exists.
    /// </summary>
    public static void ClearCommandBuffer(KeyAction.Command command)
    {
      // Throws for an unregistered command. ClearAllCommandBuffers walks only registered entries,
      // so it cannot fail that way.
      _bufferedCommands[command].Clear();
    }

    /// <summary>
    /// Clears all commands from the command buffer.
    /// </summary>
    public static void ClearAllCommandBuffers()
    {
      foreach (var kvp in _bufferedCommands)
        kvp.Value.Clear();
    }

    public static bool MouseLeftPressed()
    {
      // Edge test on the left button using the raw snapshots; it does not change currentInput.
      return currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released;
    }
    
    public static bool MouseLeftReleased()
    {
      return currentMouseState.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed;
    }

    public static bool IsBackPressed()
    {
      // With the default bindings this is gamepad B (bound to USE_POTION), keyboard X (bound to
      // DASH) or Escape, so rebinding those commands also changes the back input.
      if (Controller.actions[KeyAction.Command.USE_POTION].gamePadAction.Pressed())
      {
        SetCurrentInputType(InputType.CONTROLLER);
        return true;
      }
      else if (Controller.actions[KeyAction.Command.DASH].keyAction.Pressed())
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      else if (Controller.KeyPressed(Keys.Escape))
      {
        // KeyPressed has already set KEYBOARD for Escape; this repeats it.
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      return false;
    }

    public static bool IsLevelSelectPresed()
    {
      // A chord test using IsDown, so it is true on every frame all three are held, not just the
      // first. With the defaults these are A, right trigger and left trigger.
      if (Controller.actions[KeyAction.Command.JUMP].gamePadAction.IsDown() &&
        Controller.actions[KeyAction.Command.DASH].gamePadAction.IsDown() &&
        Controller.actions[KeyAction.Command.DEFEND].gamePadAction.IsDown())
      {
        SetCurrentInputType(InputType.CONTROLLER);
        return true;
      }
      return false;
    }
    
    public static bool IsSelectPressed()
    {
      // With the defaults this is gamepad A through JUMP, keyboard Z through ATTACK, or Enter.
      if (Controller.actions[KeyAction.Command.JUMP].gamePadAction.Pressed())
      {
        SetCurrentInputType(InputType.CONTROLLER);
        return true;
      }
      else if (Controller.actions[KeyAction.Command.ATTACK].keyAction.Pressed())
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      else if (Controller.KeyPressed(Keys.Enter))
      {
        SetCurrentInputType(InputType.KEYBOARD);
        return true;
      }
      // Start is read from the raw gamepad snapshots outside the action bindings, so it selects
      // regardless of what PAUSE is bound to.
      if (currentGamepad.Buttons.Start == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.Start == ButtonState.Released)
        {
          SetCurrentInputType(InputType.CONTROLLER);
          return true;
        }
      }
      return false;
    }
    
    public static Rectangle MouseRect
    {
      get
      {
        // A 1x1 rectangle at the converted mouse position, usable for intersection tests against
        // rectangles in the same space.
        return new Rectangle(ExtensionMethods.intX(MousePosition), ExtensionMethods.intY(MousePosition), 1, 1);
      }
    }

    /// <summary>
    /// This function adds a character action to the key configuration
    /// </summary>
    /// <param name="cmd">The action to be set</param>
    /// <param name="key">The key to be bound</param>
    /// <param name="input">The gamepad input to be bound</param>
    public static void AddAction(KeyAction.Command cmd, Keys key, GamePadAction.GamePadInputs input)
    {
      // Dictionary.Add throws on a command already present, so bindings can be replaced only by
      // rebuilding the dictionary, as InitializeDefaultKeys does.
      actions.Add(cmd, new KeyGamePadCommand(cmd, key, input));
    }

    /// <summary>
    /// This function returns a bound key action
    /// </summary>
    /// <param name="command">The action to return</param>
    /// <returns>The bound key</returns>
    public static GamePadAction GetGamePadAction(KeyAction.Command command)
    {
      // Linear search for the first binding whose gamepad action carries the command. First throws
      // InvalidOperationException if none matches.
      return actions.Where(action => action.Value.gamePadAction.command == command).First().Value.gamePadAction;
    }
 
    /// <summary>
    /// This function returns a bound key action
    /// </summary>
    /// <param name="command">The action to return</param>
    /// <returns>The bound key</returns>
    public static KeyAction GetKeyboardAction(KeyAction.Command command)
    {
      return actions.Where(action => action.Value.gamePadAction.command == command).First().Value.keyAction;
    } 

    /// <summary>
    /// This function sets the action mapping to the defaults.
    /// </summary>
    public static void InitializeDefaultKeys()
    {
      // A fresh dictionary lets the AddAction calls below run without duplicate-key exceptions
      // when defaults are restored over existing bindings.
      actions = new Dictionary<KeyAction.Command, KeyGamePadCommand>();
      AddAction(KeyAction.Command.UP, Keys.Up, GamePadAction.GamePadInputs.LEFT_STICK_UP);
      AddAction(KeyAction.Command.DOWN, Keys.Down, GamePadAction.GamePadInputs.LEFT_STICK_DOWN);
      AddAction(KeyAction.Command.LEFT, Keys.Left, GamePadAction.GamePadInputs.LEFT_STICK_LEFT);
      AddAction(KeyAction.Command.RIGHT, Keys.Right, GamePadAction.GamePadInputs.LEFT_STICK_RIGHT);
      // Keys.Up is bound to both UP and JUMP, so one press of it satisfies both commands.
      AddAction(KeyAction.Command.JUMP, Keys.Up, GamePadAction.GamePadInputs.A);
      AddAction(KeyAction.Command.DASH, Keys.X, GamePadAction.GamePadInputs.TRIGGER_RIGHT);
      AddAction(KeyAction.Command.ATTACK, Keys.Z, GamePadAction.GamePadInputs.X);
      AddAction(KeyAction.Command.DEFEND, Keys.LeftShift, GamePadAction.GamePadInputs.TRIGGER_LEFT);
      AddAction(KeyAction.Command.HOOKSHOT, Keys.A, GamePadAction.GamePadInputs.SHOULDER_LEFT);
      AddAction(KeyAction.Command.USE_POTION, Keys.D, GamePadAction.GamePadInputs.B);
      AddAction(KeyAction.Command.INVIS_POTION, Keys.C, GamePadAction.GamePadInputs.Y);
      AddAction(KeyAction.Command.CROSSBOW, Keys.S, GamePadAction.GamePadInputs.SHOULDER_RIGHT);
      AddAction(KeyAction.Command.PAUSE, Keys.Escape, GamePadAction.GamePadInputs.START);
      AddAction(KeyAction.Command.SELECT, Keys.Tab, GamePadAction.GamePadInputs.BACK);
    }
    
    /// <summary>
    /// Returns the first gamepad input that became active this frame, checked in the order below,
    /// or NONE if there is none. Only one input is reported per frame: if A and B go down together,
    /// A is returned.
    /// </summary>
    public static GamePadAction.GamePadInputs GetGamePadPressed()
    {
      if (currentGamepad.Buttons.A == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.A == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.A;
        }
      }
      if (currentGamepad.Buttons.B == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.B == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.B;
        }
      }
      if (currentGamepad.Buttons.X == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.X == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.X;
        }
      }
      if (currentGamepad.Buttons.Y == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.Y == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.Y;
        }
      }
      if (currentGamepad.Buttons.LeftShoulder == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.LeftShoulder == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.SHOULDER_LEFT;
        }
      }
      if (currentGamepad.Buttons.RightShoulder == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.RightShoulder == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.SHOULDER_RIGHT;
        }
      }
      if (currentGamepad.Buttons.LeftStick == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.LeftStick == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_BUTTON;
        }
      }
      if (currentGamepad.Buttons.RightStick == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.RightStick == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.RIGHT_STICK_BUTTON;
        }
      }
      // Analog inputs count as pressed at 0.3 or more and need the previous value under 0.3, so
      // holding them does not repeat. For example, a trigger moving from 0.1 to 0.5 returns
      // TRIGGER_LEFT, while moving from 0.5 to 0.8 returns nothing.
      if (currentGamepad.Triggers.Left >= 0.3f)
      {
        if (previousGamepad.Triggers.Left < 0.3f)
        {
          return GamePadAction.GamePadInputs.TRIGGER_LEFT;
        }
      }
      if (currentGamepad.Triggers.Right >= 0.3f)
      {
        if (previousGamepad.Triggers.Right < 0.3f)
        {
          return GamePadAction.GamePadInputs.TRIGGER_RIGHT;
        }
      }
      if (currentGamepad.DPad.Up == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Up == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_UP;
        }
      }
      if (currentGamepad.DPad.Down == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Down == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_DOWN;
        }
      }
      if (currentGamepad.DPad.Left == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Left == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_LEFT;
        }
      }
      if (currentGamepad.DPad.Right == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Right == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_RIGHT;
        }
      }
      // Positive stick Y is up, so up is tested with >= 0.3 and down with <= -0.3.
      if (currentGamepad.ThumbSticks.Left.Y >= 0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.Y < 0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_UP;
        }
      }
      if (currentGamepad.ThumbSticks.Left.Y <= -0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.Y > -0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_DOWN;
        }
      }
      if (currentGamepad.ThumbSticks.Left.X <= -0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.X > -0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_LEFT;
        }
      }
      if (currentGamepad.ThumbSticks.Left.X >= 0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.X < 0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_RIGHT;
        }
      }
      if (currentGamepad.ThumbSticks.Right.Y >= 0.3f)
      {
        if (previousGamepad.ThumbSticks.Right.Y < 0.3f)
        {
          return GamePadAction.GamePadInputs.RIGHT_STICK_UP;
        }
      }
      if (currentGamepad.ThumbSticks.Right.Y <= -0.3f)
      {
        if (previousGamepad.ThumbSticks.Right.Y > -0.3f)
        {
          return GamePadAction.GamePadInputs.RIGHT_STICK_DOWN;
        }
      }
      if (currentGamepad.ThumbSticks.Right.X <= -0.3f)
      {
        if (previousGamepad.ThumbSticks.Right.X > -0.3f)
        {
          return GamePadAction.GamePadInputs.RIGHT_STICK_LEFT;
        }
      }
      if (currentGamepad.ThumbSticks.Right.X >= 0.3f)
      {
        if (previousGamepad.ThumbSticks.Right.X < 0.3f)
        {
          return GamePadAction.GamePadInputs.RIGHT_STICK_RIGHT;
        }
      }
      if (currentGamepad.Buttons.Start == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.Start == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.START;
        }
      }
      if (currentGamepad.Buttons.Back == ButtonState.Pressed)
      {
        if (previousGamepad.Buttons.Back == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.BACK;
        }
      }
      return GamePadAction.GamePadInputs.NONE;
    }
    
    /// <summary>
    /// With movementOnly true, only the D-pad and left stick are checked. With false, buttons,
    /// triggers, right stick, Start and Back are checked before the D-pad and left stick, unlike
    /// the parameterless overload. For example, Start and D-pad up on the same frame give START
    /// here but DPAD_UP there.
    /// </summary>
    public static GamePadAction.GamePadInputs GetGamePadPressed(bool movementOnly)
    {
      if(!movementOnly)
      {
	  if (currentGamepad.Buttons.A == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.A == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.A;
	    }
	  }
	  if (currentGamepad.Buttons.B == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.B == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.B;
	    }
	  }
	  if (currentGamepad.Buttons.X == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.X == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.X;
	    }
	  }
	  if (currentGamepad.Buttons.Y == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.Y == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.Y;
	    }
	  }
	  if (currentGamepad.Buttons.LeftShoulder == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.LeftShoulder == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.SHOULDER_LEFT;
	    }
	  }
	  if (currentGamepad.Buttons.RightShoulder == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.RightShoulder == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.SHOULDER_RIGHT;
	    }
	  }
	  if (currentGamepad.Buttons.LeftStick == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.LeftStick == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.LEFT_STICK_BUTTON;
	    }
	  }
	  if (currentGamepad.Buttons.RightStick == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.RightStick == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.RIGHT_STICK_BUTTON;
	    }
	  }
	  if (currentGamepad.Triggers.Left >= 0.3f)
	  {
	    if (previousGamepad.Triggers.Left < 0.3f)
	    {
	      return GamePadAction.GamePadInputs.TRIGGER_LEFT;
	    }
	  }
	  if (currentGamepad.Triggers.Right >= 0.3f)
	  {
	    if (previousGamepad.Triggers.Right < 0.3f)
	    {
	      return GamePadAction.GamePadInputs.TRIGGER_RIGHT;
	    }
	  }
	  if (currentGamepad.ThumbSticks.Right.Y >= 0.3f)
	  {
	    if (previousGamepad.ThumbSticks.Right.Y < 0.3f)
	    {
	      return GamePadAction.GamePadInputs.RIGHT_STICK_UP;
	    }
	  }
	  if (currentGamepad.ThumbSticks.Right.Y <= -0.3f)
	  {
	    if (previousGamepad.ThumbSticks.Right.Y > -0.3f)
	    {
	      return GamePadAction.GamePadInputs.RIGHT_STICK_DOWN;
	    }
	  }
	  if (currentGamepad.ThumbSticks.Right.X <= -0.3f)
	  {
	    if (previousGamepad.ThumbSticks.Right.X > -0.3f)
	    {
	      return GamePadAction.GamePadInputs.RIGHT_STICK_LEFT;
	    }
	  }
	  if (currentGamepad.ThumbSticks.Right.X >= 0.3f)
	  {
	    if (previousGamepad.ThumbSticks.Right.X < 0.3f)
	    {
	      return GamePadAction.GamePadInputs.RIGHT_STICK_RIGHT;
	    }
	  }
	  if (currentGamepad.Buttons.Start == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.Start == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.START;
	    }
	  }
	  if (currentGamepad.Buttons.Back == ButtonState.Pressed)
	  {
	    if (previousGamepad.Buttons.Back == ButtonState.Released)
	    {
	      return GamePadAction.GamePadInputs.BACK;
	    }
	  }
      }
      // Movement inputs come last in both modes and keep the same order as the parameterless
      // overload.
      if (currentGamepad.DPad.Up == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Up == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_UP;
        }
      }
      if (currentGamepad.DPad.Down == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Down == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_DOWN;
        }
      }
      if (currentGamepad.DPad.Left == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Left == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_LEFT;
        }
      }
      if (currentGamepad.DPad.Right == ButtonState.Pressed)
      {
        if (previousGamepad.DPad.Right == ButtonState.Released)
        {
          return GamePadAction.GamePadInputs.DPAD_RIGHT;
        }
      }
      if (currentGamepad.ThumbSticks.Left.Y >= 0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.Y < 0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_UP;
        }
      }
      if (currentGamepad.ThumbSticks.Left.Y <= -0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.Y > -0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_DOWN;
        }
      }
      if (currentGamepad.ThumbSticks.Left.X <= -0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.X > -0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_LEFT;
        }
      }
      if (currentGamepad.ThumbSticks.Left.X >= 0.3f)
      {
        if (previousGamepad.ThumbSticks.Left.X < 0.3f)
        {
          return GamePadAction.GamePadInputs.LEFT_STICK_RIGHT;
        }
      }
      // Also returned when the only new input is one that the movementOnly filter skipped.
      return GamePadAction.GamePadInputs.NONE;
    }
  }
}
