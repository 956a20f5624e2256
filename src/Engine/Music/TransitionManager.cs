/*
 * Plays short transition clips when the scene music moves from one harmony ID to another.
 * Initialize stores the world and stage in static fields and registers the clips that stage uses
 * with SoundManager. verifyTransition reads those fields, picks a clip name from the two IDs, and
 * plays it at full volume on the SceneMusic channel group. Initialize must run before
 * verifyTransition, because clips are played by the names registered there. A world and stage pair
 * with no branch plays nothing.
 */
using MelneTia.Core;
using DumaCommon;
using MelneTia.Scenes;
using FMOD;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Engine.Music
{
    class TransitionManager
    {
        /// <summary>
        /// These start at 0, so before Initialize no branch in verifyTransition matches.
        /// </summary>
        static int world = 0;
        static int stage = 0;

        /// <summary>
        /// Holds the channel of the latest transition; each new one overwrites it.
        /// </summary>
        static Channel transitionChanel;

        public static void Initialize(int world, int stage)
        {
            TransitionManager.world = world;
            TransitionManager.stage = stage;

            // Each world 1 stage registers exactly the clip names its branch in verifyTransition
            // plays. Stages 2 and 3 use their own names instead of "transition".
            if (world == 1 && stage == 1)
            {
                SoundManager.CreateSound("transition", "Content/Music/1/Act1/Fx Transicao.ogg", MODE._2D);
                SoundManager.CreateSound("Arcadismo", "Content/Music/1/Act1/Arcadismo.ogg", MODE._2D);
            }
            else if (world == 1 && stage == 2)
            {
                SoundManager.CreateSound("Chimbinha", "Content/Music/1/Act2/Buca.ogg", MODE._2D);
                SoundManager.CreateSound("Fx Transicao", "Content/Music/1/Act2/Fx Transicao.ogg", MODE._2D);
                SoundManager.CreateSound("Waguina", "Content/Music/1/Act2/Waguina.ogg", MODE._2D);
            }
            else if (world == 1 && stage == 3)
            {
                SoundManager.CreateSound("Buca", "Content/Music/1/Act3/Buca.ogg", MODE._2D);
                SoundManager.CreateSound("Flaugga", "Content/Music/1/Act3/Flaugga.ogg", MODE._2D);
                SoundManager.CreateSound("Prata1", "Content/Music/1/Act3/Prata1.ogg", MODE._2D);
                SoundManager.CreateSound("Prata2", "Content/Music/1/Act3/Prata2.ogg", MODE._2D);
            }

            // World 2 stages 1 and 2 register the act 1 transition file under the name
            // "transition".
            if (world == 2 && stage == 1)
            {
                SoundManager.CreateSound("transition", "Content/Music/1/Act1/Fx Transicao.ogg", MODE._2D);
            }

            if (world == 2 && stage == 2)
            {
                SoundManager.CreateSound("transition", "Content/Music/1/Act1/Fx Transicao.ogg", MODE._2D);
            }
        }

        /// <summary>
        /// Both IDs must be non-empty, because the branches read their first or last character.
        /// Most branches treat an ID as one leading character followed by a number, such as M12.
        /// </summary>
        public static void verifyTransition(string lastHarmony, string nextHarmony)
        {
            if (world == 1 && stage == 1)
            {

                // Example: M3 to M13 ends in 3 on both sides and plays Arcadismo, while M3 to M4
                // plays the general transition clip.
                if (lastHarmony.Last() == '3' && nextHarmony.Last() == '3')
                {
                    transitionChanel = SoundManager.PlaySound("Arcadismo", false, ChannelGroupManager.SceneMusic);
                    transitionChanel.setVolume(1.0f);
                    TraceX.WriteLine("Transiting Between {0} and {1} with transition Arcadismo.", lastHarmony, nextHarmony);
                }
                else
                {
                    transitionChanel = SoundManager.PlaySound("transition", false, ChannelGroupManager.SceneMusic);
                    transitionChanel.setVolume(1.0f);
                    TraceX.WriteLine("Transiting Between {0} and {1} with transition PRATO.", lastHarmony, nextHarmony);
                }
            }
            else if (world == 1 && stage == 2 )
            {
                // Only IDs starting with M are handled here; any other first character plays
                // nothing.
                if (lastHarmony[0] == 'M')
                {
                    string transiting = "";
                    // int.Parse throws a FormatException when the text after the first character
                    // is not a number.
                    int lastHarmonyNumber = int.Parse(lastHarmony.Remove(0, 1));
                    int nextHarmonyNumber;

                    // A next ID that does not parse, such as ITEM, skips the whole choice.
                    if (int.TryParse(nextHarmony.Remove(0, 1), out nextHarmonyNumber))
                    {
                        // Example: M13 to M12 plays Chimbinha. M13 to M11 matches no inner case
                        // and plays nothing, since 10, 13 and 16 never reach the default rules.
                        switch (lastHarmonyNumber)
                        {
                            case (10):
                            case (13):
                            case (16):
                                switch (nextHarmonyNumber)
                                {
                                    case (9):
                                    case (12):
                                    case (15):
                                        transiting = "Chimbinha";
                                        break;
                                }
                                break;

                            // Example: M11 to M5 plays Fx Transicao. A source of M9 plays nothing,
                            // because 9 is neither 10 or more nor 8 or less.
                            default:
                                if (lastHarmonyNumber >= 10 && nextHarmonyNumber <= 8)
                                {
                                    transiting = "Fx Transicao";
                                }
                                else if (lastHarmonyNumber <= 8)
                                {
                                    // Example: M4 to M16 plays Waguina, while M4 to M15 plays
                                    // nothing.
                                    if ((nextHarmonyNumber >= 10 && nextHarmonyNumber <= 14) || nextHarmonyNumber == 16 || nextHarmonyNumber == 17)
                                    {
                                        transiting = "Waguina";
                                    }
                                }
                                break;

                        }

                        // An empty name means no rule matched, so no sound starts and nothing is
                        // logged.
                        if (transiting != "")
                        {
                            transitionChanel = SoundManager.PlaySound(transiting, false, ChannelGroupManager.SceneMusic);
                            transitionChanel.setVolume(1.0f);
                            TraceX.WriteLine("Transiting Between {0} and {1} with transition {2}.", lastHarmony, nextHarmony, transiting);
                        }
                    }
                }
                        
            }
            else if (world == 1 && stage == 3)
            {
                // Only four exact pairs play a clip here; the reverse directions, such as M3 to
                // M4, do not.
                string transiting = "";

                if (lastHarmony == "M4" && nextHarmony == "M3")
                {
                    transiting = "Prata1";
                }
                else if (lastHarmony == "M10" && nextHarmony == "M9")
                {
                    transiting = "Prata2";
                }
                else if (lastHarmony == "M18" && nextHarmony == "M17")
                {
                    transiting = "Buca";
                }
                else if (lastHarmony == "M15" && nextHarmony == "M14")
                {
                    transiting = "Buca";
                }

                if (transiting != "")
                {
                    transitionChanel = SoundManager.PlaySound(transiting, false, ChannelGroupManager.SceneMusic);
                    transitionChanel.setVolume(1.0f);
                    TraceX.WriteLine("Transiting Between {0} and {1} with transition {2}.", lastHarmony, nextHarmony, transiting);
                }
            }

            else if (world == 2 && stage == 2)
            {
                // Both IDs are parsed after their first character is dropped. A failed parse
                // leaves that number at 0 and skips both number rules below.
                string transiting = "";


                int lastHarmonyNumber;
                bool lhparsed = int.TryParse(lastHarmony.Remove(0, 1), out lastHarmonyNumber);

                int nextHarmonyNumber;
                bool nhparsed = int.TryParse(nextHarmony.Remove(0, 1), out nextHarmonyNumber);

                if (lhparsed && nhparsed)
                {
                    // Holds when the last number falls in one of the five groups passed to Between
                    // and the next number does not. A last number of 10 is in no group, so it
                    // never matches here.
                    if ( (ExtensionMethods.Between(lastHarmonyNumber, 1, 6) && !ExtensionMethods.Between(nextHarmonyNumber, 1, 6)) ||
                         (ExtensionMethods.Between(lastHarmonyNumber, 7, 9) && !ExtensionMethods.Between(nextHarmonyNumber, 7, 9)) ||
                         (ExtensionMethods.Between(lastHarmonyNumber, 11, 12) && !ExtensionMethods.Between(nextHarmonyNumber, 11, 12)) ||
                         (ExtensionMethods.Between(lastHarmonyNumber, 13, 18) && !ExtensionMethods.Between(nextHarmonyNumber, 13, 18)) ||
                         (ExtensionMethods.Between(lastHarmonyNumber, 19, 21) && !ExtensionMethods.Between(nextHarmonyNumber, 19, 21))
                       )
                    {
                        // A step up by exactly one is exempt: M6 to M7 plays nothing because 6
                        // equals 7 - 1, while M3 to M15 plays the transition.
                        if (lastHarmonyNumber != (nextHarmonyNumber - 1))
                        {
                            transiting = "transition";
                        }
                    }

                    // Repeating the same number, such as M5 to M5, also plays the transition.
                    if (lastHarmonyNumber == nextHarmonyNumber)
                    {
                            transiting = "transition";
                    }
                }
                // This check sits outside the parse guard because ITEM does not parse as a number;
                // any move to ITEM plays the transition.
                if(nextHarmony == "ITEM")
                {
                    transiting = "transition";
                }

                if (transiting != "")
                {
                    transitionChanel = SoundManager.PlaySound(transiting, false, ChannelGroupManager.SceneMusic);
                    transitionChanel.setVolume(1.0f);
                    TraceX.WriteLine("Transiting Between {0} and {1} with transition {2}.", lastHarmony, nextHarmony, transiting);
                }

            }
        }
    }
}
