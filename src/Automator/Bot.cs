/*
 * Runs a scripted queue of IBotAction steps one at a time in response to game events, and checks
 * level data files against stored hashes. Actions are queued with AddAction. Run resets the cursor
 * and calls NextAction, which executes the next action unless a wait is pending. The single shared
 * instance listens to the EventDispatcher: a completed-action event advances the queue directly,
 * while move, levitation, dialog-state and broadcast events advance it only when they satisfy the
 * matching wait field, which each handler clears before advancing. The static CRC methods hash
 * each level file read through ConfigsCache, compare the result with a hard-coded value per level
 * and stage, and log any mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sellevo.Core;

namespace Automator
{
    /// <summary>
    /// Only Playing is checked in this class. Run refuses to start in any other mode, and a new
    /// instance starts at None because that is the enum's zero value.
    /// </summary>
    public enum BotMode
    {
        None,
        Playing,
        PathGenerate
    }

    public class Bot : IBroadcastEventListner
    {
        /// <summary>
        /// Starts as BotMode.None, so Mode must be set to Playing before Run will do anything.
        /// </summary>
        BotMode m_mode;
        /// <summary>
        /// Ordered queue of steps. NextAction walks it by index and never removes entries, so only
        /// Stop empties it.
        /// </summary>
        List<IBotAction> m_actions = new List<IBotAction>();
        /// <summary>
        /// Index of the action last executed. Run sets it to -1 so the first advance lands on 0,
        /// and after that it only ever increases.
        /// </summary>
        int m_currentActionIndex;
        /// <summary>
        /// Backing field for the lazily created singleton returned by Instance.
        /// </summary>
        static Bot s_instance;

        /// <summary>
        /// Event type that must arrive as a broadcast before the queue may advance; null means no
        /// such wait. While it is set, NextAction returns without executing anything.
        /// </summary>
        public Type m_waitForEvent;
        /// <summary>
        /// Dialog state the queue is waiting for; DialogState.None means no wait. While any other
        /// value is set, NextAction is blocked until a dialog reports exactly this state.
        /// </summary>
        public DialogState m_waitForDialogState;
        /// <summary>
        /// Set when the queue should wait for a move or a levitation. Unlike the other two waits,
        /// it does not block NextAction itself; it only makes the move and levitation handlers
        /// advance once.
        /// </summary>
        public bool m_waitForEndMove;
        
        /// <summary>
        /// Private, so the only instance comes from Instance. Registers the four typed handlers at
        /// low priority plus the broadcast hook, so the bot starts reacting to game events as soon
        /// as it is first touched.
        /// </summary>
        private Bot()
        {
            // Reports construction to LeakWatcher; the finalizer reports the matching destruction.
            LeakWatcher.Instance.Ctor(this);
            
            EventDispatcher.Instance.AddListener<BotActionCompletedEvent>(OnBotActionCompleted, ListnerPriority.Low);
            EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMade, ListnerPriority.Low);
            EventDispatcher.Instance.AddListener<LevitatePieceEvent>(OnLevitatePieceEvent, ListnerPriority.Low);
            EventDispatcher.Instance.AddListener<DialogChangedStateEvent>(OnDialogChangedStateEvent, ListnerPriority.Low);
            EventDispatcher.Instance.AddBroadcastListner(this);
        }

        /// <summary>
        /// Unsubscribes every handler the constructor added, with the same priorities, so no
        /// further event can advance the queue. It does not clear the actions, the cursor or the
        /// wait fields.
        /// </summary>
        public void Destroy()
        {
            EventDispatcher.Instance.RemoveListener<BotActionCompletedEvent>(OnBotActionCompleted, ListnerPriority.Low);
            EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMade, ListnerPriority.Low);
            EventDispatcher.Instance.RemoveListener<LevitatePieceEvent>(OnLevitatePieceEvent, ListnerPriority.Low);
            EventDispatcher.Instance.RemoveListener<DialogChangedStateEvent>(OnDialogChangedStateEvent, ListnerPriority.Low);
            EventDispatcher.Instance.RemoveBroadcastListner(this);
        }

        ~Bot()
        {
            LeakWatcher.Instance.Dtor(this);
        }
        
        /// <summary>
        /// Every caller shares this one object, so the queue and the wait fields are global to the
        /// program.
        /// </summary>
        public static Bot Instance
        {
            // Creates the bot on first access, and with it the event subscriptions.
            get { return s_instance ?? (s_instance = new Bot()); }
        }

        /// <summary>
        /// Exposes the same field as the public m_waitForDialogState. Assigning any value other
        /// than DialogState.None blocks NextAction until a matching dialog change arrives.
        /// </summary>
        public DialogState WaitForDialogState
        {
            get { return m_waitForDialogState; }
            set { m_waitForDialogState = value; }
        }

        /// <summary>
        /// Same field as m_waitForEndMove. Setting it true makes the next non-levitation move, or
        /// the next levitation event, advance the queue once.
        /// </summary>
        public bool WaitForEndMove
        {
            get { return m_waitForEndMove; }
            set { m_waitForEndMove = value; }
        }

        /// <summary>
        /// The setter does no validation. Run reads the mode only at the moment it is called, and
        /// NextAction never checks it, so changing the mode afterwards does not stop a sequence
        /// already running.
        /// </summary>
        public BotMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        /// <summary>
        /// Receives every broadcast event. The bot advances only when the wrapped event's exact
        /// runtime type equals the awaited type, so a subclass of the awaited type does not match.
        /// </summary>
        public void OnBroadcastEvent(BroadcastEvent e)
        {
            if (m_waitForEvent != null && m_waitForEvent == e.Event.GetType())
            {
                // Cleared before advancing because NextAction refuses to run while a wait event is
                // set. If a dialog wait is also pending, this advance is skipped and the dialog
                // handler advances later when its state arrives.
                m_waitForEvent = null;
                NextAction("Wait for event completed");
            }
        }

        /// <summary>
        /// An action that finishes by itself raises this event. Its reason is passed through for
        /// the log, and the waits checked in NextAction still apply.
        /// </summary>
        void OnBotActionCompleted(BotActionCompletedEvent e)
        {
            NextAction(e.Reason);
        }

        void OnMoveMade(MoveMadeEvent e)
        {
            // Moves that only begin a levitation are ignored, so the wait ends on a completed move
            // or on the levitation event itself.
            if (e.LevitationStarted)
                return;

            if (m_waitForEndMove)
            {
                // Cleared first so that a second move or levitation event does not advance the
                // queue again for the same wait.
                m_waitForEndMove = false;
                NextAction("Move made");
            }
        }
        
        /// <summary>
        /// Shares the end-of-move wait with OnMoveMade. Whichever of the two events arrives first
        /// while the flag is set advances the queue and clears the flag.
        /// </summary>
        void OnLevitatePieceEvent(LevitatePieceEvent e)
        {
            if (m_waitForEndMove)
            {
                m_waitForEndMove = false;
                NextAction("Levitate piece");
            }
        }

        void OnDialogChangedStateEvent(DialogChangedStateEvent e)
        {
            // No dialog wait is pending, so the change is ignored entirely.
            if (m_waitForDialogState == DialogState.None)
                return;

            // Compares the dialog's state after the change with the awaited one, so intermediate
            // states pass without effect. A wait for one state ignores every change into other
            // states and advances on the first change into that state.
            if (e.Self.CurrentDialogState == m_waitForDialogState)
            {
                // Reset to None before advancing, because NextAction would otherwise return at its
                // dialog-state check.
                m_waitForDialogState = DialogState.None;
                NextAction("Wait for dialog match: " + e.Self.CurrentDialogState);
            }
        }
        
        /// <summary>
        /// Appends to the end of the queue. A place-piece action is always followed by an automatic
        /// wait-for-input step, so adding A, place, B yields A, place, wait-for-input, B. The check
        /// compares exact types, so a subclass of BotActionPlacePieceToCell gets no extra step.
        /// </summary>
        public void AddAction(IBotAction action)
        {
            m_actions.Add(action);
            if (action.GetType() == typeof(BotActionPlacePieceToCell))
            {
                m_actions.Add(new BotActionWaitForInputEnabled());
            }
        }

        /// <summary>
        /// Starts or restarts the queue from its first action. It can be called again after the
        /// queue is exhausted to replay the same actions.
        /// </summary>
        public void Run()
        {
            Logger.Log("Bot: RUN!");
            // Any mode other than Playing, including the default None, stops here with an error
            // and leaves the cursor untouched.
            if (m_mode != BotMode.Playing)
            {
                Logger.LogError("You must enable bot in ApplciationController.cs first!");
                return;
            }
            
            // With three queued actions, -1 becomes 0 in NextAction and actions[0] runs. Later
            // advances run 1 and 2, and the fourth finds index 3 not below the count and stops.
            // The wait fields are not reset here, so a wait still set from before makes this first
            // advance return without running anything.
            m_currentActionIndex = -1;
            NextAction("Run");
        }

        /// <summary>
        /// Records which broadcast event type must arrive before the queue moves on. Only one type
        /// can be awaited; a second call replaces the first after logging a warning, and passing
        /// null clears the wait.
        /// </summary>
        public void WaitForEvent(Type eventType)
        {
            if (m_waitForEvent != null)
            {
                // The warning names both the old and the new type, so a replaced wait can be
                // traced in the log.
                Logger.LogWarningFormat("WaitForEvent already specified [{0}] and will be replaced with [{1}]", m_waitForEvent, eventType);
            }
            m_waitForEvent = eventType;
        }
        
        /// <summary>
        /// The only place where the cursor moves. It checks the two blocking waits first, so a
        /// blocked call leaves the index unchanged and the same action is still next once the wait
        /// is satisfied. Only then does it increment the index and run the action there.
        /// </summary>
        void NextAction(string reason)
        {
            if (m_waitForEvent != null)
            {
                // Logged with the reason so the trace shows which event tried to advance while the
                // queue was blocked.
                Logger.LogFormat("Bot: NextAction (reason: {0}): skip by wait for event: {1}", reason, m_waitForEvent);
                return;
            }

            if (m_waitForDialogState != DialogState.None)
            {
                Logger.LogFormat("Bot: NextAction (reason: {0}): skip by wait for dialog state: {1}", reason, m_waitForDialogState);
                return;
            }

            // Incremented before the bounds check, so every call made after the last action moves
            // the index further past the end; only Run brings it back.
            m_currentActionIndex++;
            if (m_currentActionIndex >= m_actions.Count)
            {
                Logger.LogFormat("Bot: NextAction (reason: {0}): skip by no actions", reason);
                return;
            }
            
            Logger.LogFormat("Bot: NextAction (reason: {0})", reason);

            var action = m_actions[m_currentActionIndex];
            // The action is only started here. The queue moves on when a later event reaches one
            // of the handlers and NextAction is called again.
            action.Execute();
        }

        /// <summary>
        /// Reads the file for this level and stage through ConfigsCache and returns the MD5 hash of
        /// its text from the BestHTTP helper. The level is a string so that lettered variants can
        /// be checked as well.
        /// </summary>
        public static string GetLevelCRC(string level, int stage)
        {
            var csv = ConfigsCache.Instance.GetFileText(LevelUtils.GetLevelFileName(level, stage), true);
            return BestHTTP.Extensions.Extensions.CalculateMD5Hash(csv);
        }
        
        public static bool ValidateLevelCRC(string level, int stage, string crc)
        {
            // Recomputed from the current file on every call; nothing is cached here.
            var md5 = GetLevelCRC(level, stage);

            // Both the hash match and the non-null check must hold, so passing null as the
            // expected value always fails, even if the computed hash were also null.
            return md5 == crc && crc != null;
        }

        /// <summary>
        /// Generates text for 120 validation statements, one per level 1 to 40 and stage 1 to 3,
        /// each with the literal placeholder crc where the expected hash goes. The output is logged
        /// and also written to a fixed local file. Lettered levels are not covered by the loops.
        /// </summary>
        public static void PrintAllLevelsCrc()
        {
            StringBuilder sb = new StringBuilder();            
            // Outer loop over level numbers 1 through 40 and inner loop over stages 1 through 3,
            // giving 40 × 3 = 120 lines.
            for (int i = 1; i <= 40; ++i)
            {
                for (int j = 1; j <= 3; ++j)
                {
                    // Each line is a complete if statement that throws with the expected and
                    // calculated values when its check fails. Nothing here is executed; it is only
                    // text.
                    string str = "if (!ValidateLevelCRC(" + i + ", " + j + ", \"crc\")) { throw new Exception(string.Format(\"Wrong CRC for level {0}-{1}. Expected: {2}, calculated: {3}\", " + i + ", " + j + ", \"crc\", GetLevelCRC(" + i + "," + j + ")));}\n";
                    sb.Append(str);
                }
            }

            // The same text is logged and then written to the file, replacing any earlier output
            // there.
            Logger.Log(sb.ToString());
            
            File.WriteAllText(@"E:\exp", sb.ToString());
        }

        /// <summary>
        /// Drops all queued actions but leaves the cursor and the wait fields as they are. With an
        /// empty list, every following NextAction stops at the bounds check, and so does Run until
        /// new actions are added.
        /// </summary>
        public void Stop()
        {
            Logger.Log("Bot: STOP!");
            m_actions.Clear();
        }

        /// <summary>
        /// Runs 125 fixed checks: levels 1 to 40 with stages 1 to 3, plus stage 1 of the lettered
        /// levels 15a, 15b, 17a, 17b and 17c. A mismatch is logged as an error together with the
        /// hash actually computed. Checking continues rather than throwing, so one run reports
        /// every level file whose hash differs.
        /// </summary>
        public static void CheckLevelsCrc()
        {
            Logger.Log("Bot: Check levels CRC...");
            
            // On failure, GetLevelCRC is called a second time to put the current hash in the
            // message, so a failing level file is read and hashed twice.
            if (!Bot.ValidateLevelCRC("1", 1, "59f882d4233b4f9f590ad122e32ff57b")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 1, 1, Bot.GetLevelCRC("1", 1)));}
            if (!Bot.ValidateLevelCRC("1", 2, "67ab5c6678c5f703940e6371c80c0cb1")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 1, 2, Bot.GetLevelCRC("1", 2)));}
            if (!Bot.ValidateLevelCRC("1", 3, "4919a53419c83e0e597f3cff119558c8")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 1, 3, Bot.GetLevelCRC("1", 3)));}
            if (!Bot.ValidateLevelCRC("2", 1, "60dc7c5fe7d793491c08a6b1d6831de5")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 2, 1, Bot.GetLevelCRC("2", 1)));}
            if (!Bot.ValidateLevelCRC("2", 2, "995c64ae5f5fe4b9dc67959a59b8d56f")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 2, 2, Bot.GetLevelCRC("2", 2)));}
            if (!Bot.ValidateLevelCRC("2", 3, "7c8896a9c7672ec37ee5547861e0090d")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 2, 3, Bot.GetLevelCRC("2", 3)));}
            if (!Bot.ValidateLevelCRC("3", 1, "88e8464b255d0c10fd40cbb8215daec0")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 3, 1, Bot.GetLevelCRC("3", 1)));}
            if (!Bot.ValidateLevelCRC("3", 2, "edcb9dcfca62fb508b3dc36c45cda699")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 3, 2, Bot.GetLevelCRC("3", 2)));}
            if (!Bot.ValidateLevelCRC("3", 3, "660e85e0a2496cb8d39ddf5b751789b8")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 3, 3, Bot.GetLevelCRC("3", 3)));}
            if (!Bot.ValidateLevelCRC("4", 1, "f6c6cd5b0d988f12c561fa74537ee601")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 4, 1, Bot.GetLevelCRC("4", 1)));}
            if (!Bot.ValidateLevelCRC("4", 2, "dc97c0bfed5af449d83082f9465a5ca9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 4, 2, Bot.GetLevelCRC("4", 2)));}
            if (!Bot.ValidateLevelCRC("4", 3, "44853495b36b9b9c11fad9e3f1b20c4f")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 4, 3, Bot.GetLevelCRC("4", 3)));}
            if (!Bot.ValidateLevelCRC("5", 1, "478611ebb692ac79d4eecb605e6e3c70")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 5, 1, Bot.GetLevelCRC("5", 1)));}
            if (!Bot.ValidateLevelCRC("5", 2, "3e9a32cc9bc228322f0b5e2560aba5a3")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 5, 2, Bot.GetLevelCRC("5", 2)));}
            if (!Bot.ValidateLevelCRC("5", 3, "9c2cd5e1608305831c646d0387e329ee")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 5, 3, Bot.GetLevelCRC("5", 3)));}
            if (!Bot.ValidateLevelCRC("6", 1, "d2412f117485cf9abbe87e216b792b33")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 6, 1, Bot.GetLevelCRC("6", 1)));}
            if (!Bot.ValidateLevelCRC("6", 2, "d915ed3bc0c0b4aa22132773256c0e69")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 6, 2, Bot.GetLevelCRC("6", 2)));}
            if (!Bot.ValidateLevelCRC("6", 3, "5d77980a65106f11518bf364091e7a68")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 6, 3, Bot.GetLevelCRC("6", 3)));}
            if (!Bot.ValidateLevelCRC("7", 1, "5c5aee22117bbb232e5e48b30519f230")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 7, 1, Bot.GetLevelCRC("7", 1)));}
            if (!Bot.ValidateLevelCRC("7", 2, "9f1f8d0fbeb020c8c69714360f9b580b")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 7, 2, Bot.GetLevelCRC("7", 2)));}
            if (!Bot.ValidateLevelCRC("7", 3, "6e3b1abd853fd73edc35e15f9c893be1")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 7, 3, Bot.GetLevelCRC("7", 3)));}
            if (!Bot.ValidateLevelCRC("8", 1, "5916d09931129f9d2e94128609f4683c")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 8, 1, Bot.GetLevelCRC("8", 1)));}
            if (!Bot.ValidateLevelCRC("8", 2, "85be39ffdc0a52b98f899c8ba2df7901")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 8, 2, Bot.GetLevelCRC("8", 2)));}
            if (!Bot.ValidateLevelCRC("8", 3, "cae7c069d19b3d10e5974405a935c46a")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 8, 3, Bot.GetLevelCRC("8", 3)));}
            if (!Bot.ValidateLevelCRC("9", 1, "1a33a57317f61eb9239dd192ede2a3a9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 9, 1, Bot.GetLevelCRC("9", 1)));}
            if (!Bot.ValidateLevelCRC("9", 2, "2a4d28fae27c2465779e1a6627d18fbb")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 9, 2, Bot.GetLevelCRC("9", 2)));}
            if (!Bot.ValidateLevelCRC("9", 3, "4d6b73ea7aca446c634050672647286d")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 9, 3, Bot.GetLevelCRC("9", 3)));}
            if (!Bot.ValidateLevelCRC("10", 1, "01a2baa5ac2f4409d83b76a801e863c6")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 10, 1, Bot.GetLevelCRC("10", 1)));}
            if (!Bot.ValidateLevelCRC("10", 2, "e4fce40b3648fe5808bc9747dedae816")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 10, 2, Bot.GetLevelCRC("10", 2)));}
            if (!Bot.ValidateLevelCRC("10", 3, "3060713f397079dbe02b8e6d6fcce528")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 10, 3, Bot.GetLevelCRC("10", 3)));}
            if (!Bot.ValidateLevelCRC("11", 1, "a960c07e06772620ca483960d9a23849")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 11, 1, Bot.GetLevelCRC("11", 1)));}
            if (!Bot.ValidateLevelCRC("11", 2, "d0b31805dc5d75050dc843ea86758fe7")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 11, 2, Bot.GetLevelCRC("11", 2)));}
            if (!Bot.ValidateLevelCRC("11", 3, "efc424c454c837545fe8d63a60625e02")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 11, 3, Bot.GetLevelCRC("11", 3)));}
            if (!Bot.ValidateLevelCRC("12", 1, "3d6bc4c4d2898fe57e5d25963f1e0e47")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 12, 1, Bot.GetLevelCRC("12", 1)));}
            if (!Bot.ValidateLevelCRC("12", 2, "45fd77a75c105458f39c9180f6f52932")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 12, 2, Bot.GetLevelCRC("12", 2)));}
            if (!Bot.ValidateLevelCRC("12", 3, "6ef9b351bcb930552a419e0e9ef1a853")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 12, 3, Bot.GetLevelCRC("12", 3)));}
            if (!Bot.ValidateLevelCRC("13", 1, "fe6aba999f5bb0600b23056567a3da3e")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 13, 1, Bot.GetLevelCRC("13", 1)));}
            if (!Bot.ValidateLevelCRC("13", 2, "46885fb30c34bd8bd84002aa0ca49dca")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 13, 2, Bot.GetLevelCRC("13", 2)));}
            if (!Bot.ValidateLevelCRC("13", 3, "48ea8740555fc529a9570313abb56d5a")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 13, 3, Bot.GetLevelCRC("13", 3)));}
            if (!Bot.ValidateLevelCRC("14", 1, "e0d214021dfcdbb6ab8c422d37ee4db9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 14, 1, Bot.GetLevelCRC("14", 1)));}
            if (!Bot.ValidateLevelCRC("14", 2, "a743758dcea1336f91c5009e721aad57")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 14, 2, Bot.GetLevelCRC("14", 2)));}
            if (!Bot.ValidateLevelCRC("14", 3, "ad47f9645e555bdb46beeea2625716cf")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 14, 3, Bot.GetLevelCRC("14", 3)));}
            if (!Bot.ValidateLevelCRC("15", 1, "82b61e1187f02bf99c0a5c9f2f1f9a19")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 15, 1, Bot.GetLevelCRC("15", 1)));}
            if (!Bot.ValidateLevelCRC("15", 2, "fe5dfcee57c458aa1ebe4a0ed01a3b28")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 15, 2, Bot.GetLevelCRC("15", 2)));}
            if (!Bot.ValidateLevelCRC("15", 3, "bfad672520d340666eb3786b1c9eff0d")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 15, 3, Bot.GetLevelCRC("15", 3)));}
            // Lettered variants are passed as strings both to the check and to the message, and
            // only their first stage is checked.
            if (!Bot.ValidateLevelCRC("15a", 1, "740dbbdc6eae61f61515664bbeb4ba52")) { Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", "15a", 1, Bot.GetLevelCRC("15a", 1))); }
            if (!Bot.ValidateLevelCRC("15b", 1, "1c2ca7f278d396a003f337f312891dc6")) { Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", "15b", 1, Bot.GetLevelCRC("15b", 1))); }
            if (!Bot.ValidateLevelCRC("16", 1, "70c0398ac25574312b50f257744614e3")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 16, 1, Bot.GetLevelCRC("16", 1)));}
            if (!Bot.ValidateLevelCRC("16", 2, "7050564ecd1056a63c5b2c69b8080243")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 16, 2, Bot.GetLevelCRC("16", 2)));}
            if (!Bot.ValidateLevelCRC("16", 3, "587f607892a76ce0db4dc0bc59ee65e2")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 16, 3, Bot.GetLevelCRC("16", 3)));}
            if (!Bot.ValidateLevelCRC("17", 1, "916eab8ae3d4ef9ee3639debf0085c2e")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 17, 1, Bot.GetLevelCRC("17", 1)));}
            if (!Bot.ValidateLevelCRC("17", 2, "25944de56186adb6b366fcf2cb5156af")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 17, 2, Bot.GetLevelCRC("17", 2)));}
            if (!Bot.ValidateLevelCRC("17", 3, "65e86c37caba98b283c4e375b0dff13b")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 17, 3, Bot.GetLevelCRC("17", 3)));}
            // Three lettered variants of level 17, again checked at stage 1 only.
            if (!Bot.ValidateLevelCRC("17a", 1, "4550fa02fba8ab0f8fdaabe1c99120ce")) { Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", "17a", 1, Bot.GetLevelCRC("17a", 1))); }
            if (!Bot.ValidateLevelCRC("17b", 1, "ec41ff5f292b8c477a9613963a789204")) { Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", "17b", 1, Bot.GetLevelCRC("17b", 1))); }
            if (!Bot.ValidateLevelCRC("17c", 1, "1f86c78ab4a513fd3dadff60036cc451")) { Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", "17c", 1, Bot.GetLevelCRC("17c", 1))); }
            if (!Bot.ValidateLevelCRC("18", 1, "0aa5ab842c325080610d98c91dba3a4c")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 18, 1, Bot.GetLevelCRC("18", 1)));}
            if (!Bot.ValidateLevelCRC("18", 2, "de2c774087dacdbccdd49c10f8d4b610")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 18, 2, Bot.GetLevelCRC("18", 2)));}
            if (!Bot.ValidateLevelCRC("18", 3, "dd0376bf35ddf35caa75e40f843abd57")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 18, 3, Bot.GetLevelCRC("18", 3)));}
            if (!Bot.ValidateLevelCRC("19", 1, "2d04d7ad2b8a0247e224727b31482589")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 19, 1, Bot.GetLevelCRC("19", 1)));}
            if (!Bot.ValidateLevelCRC("19", 2, "643f711d09a70ebdf300037753a04707")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 19, 2, Bot.GetLevelCRC("19", 2)));}
            if (!Bot.ValidateLevelCRC("19", 3, "3465d636ae8b9908feb89e9eafcff5d9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 19, 3, Bot.GetLevelCRC("19", 3)));}
            if (!Bot.ValidateLevelCRC("20", 1, "04a3139f46605ab218e04d8de445c59e")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 20, 1, Bot.GetLevelCRC("20", 1)));}
            if (!Bot.ValidateLevelCRC("20", 2, "77a8b98e5fba8d822c88c19e86fe5d88")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 20, 2, Bot.GetLevelCRC("20", 2)));}
            if (!Bot.ValidateLevelCRC("20", 3, "43a182cde4b24fb0927dcbe7cf0775fa")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 20, 3, Bot.GetLevelCRC("20", 3)));}
            if (!Bot.ValidateLevelCRC("21", 1, "f008930c1dc4546c9a78dd9b0d6124ac")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 21, 1, Bot.GetLevelCRC("21", 1)));}
            if (!Bot.ValidateLevelCRC("21", 2, "f4b95e2a4af0de2c8b81baa8df56a15e")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 21, 2, Bot.GetLevelCRC("21", 2)));}
            if (!Bot.ValidateLevelCRC("21", 3, "aea1811aa22875adbee105f04626b3e3")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 21, 3, Bot.GetLevelCRC("21", 3)));}
            if (!Bot.ValidateLevelCRC("22", 1, "819b8f5f67c26d64298cb08850e71a86")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 22, 1, Bot.GetLevelCRC("22", 1)));}
            if (!Bot.ValidateLevelCRC("22", 2, "cd2839d6b3eb088964c8a823fb65a888")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 22, 2, Bot.GetLevelCRC("22", 2)));}
            if (!Bot.ValidateLevelCRC("22", 3, "ddf36c457983b7755df313270b75c622")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 22, 3, Bot.GetLevelCRC("22", 3)));}
            if (!Bot.ValidateLevelCRC("23", 1, "d7c0685b075053e05aece7a25d09b733")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 23, 1, Bot.GetLevelCRC("23", 1)));}
            if (!Bot.ValidateLevelCRC("23", 2, "78f988983db0a4346f94611d74c20353")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 23, 2, Bot.GetLevelCRC("23", 2)));}
            if (!Bot.ValidateLevelCRC("23", 3, "124d0653ed3cd4f82917507313a962da")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 23, 3, Bot.GetLevelCRC("23", 3)));}
            if (!Bot.ValidateLevelCRC("24", 1, "ff61a39a2513fea61c17b6087fbd52c8")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 24, 1, Bot.GetLevelCRC("24", 1)));}
            if (!Bot.ValidateLevelCRC("24", 2, "583365eb19475dec51f2cf0e4684fce6")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 24, 2, Bot.GetLevelCRC("24", 2)));}
            if (!Bot.ValidateLevelCRC("24", 3, "5befbd9f8c0d182811d46b8fd522dbd8")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 24, 3, Bot.GetLevelCRC("24", 3)));}
            if (!Bot.ValidateLevelCRC("25", 1, "534e3aa80e83d596545e14587d391065")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 25, 1, Bot.GetLevelCRC("25", 1)));}
            if (!Bot.ValidateLevelCRC("25", 2, "fc09edbf5c2ac5cb990b73e4cc9ee945")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 25, 2, Bot.GetLevelCRC("25", 2)));}
            if (!Bot.ValidateLevelCRC("25", 3, "984aecf4d0c0a6d5c340e4b8a5432a13")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 25, 3, Bot.GetLevelCRC("25", 3)));}
            if (!Bot.ValidateLevelCRC("26", 1, "660ce4f9822d0d3e27e32b4548b90657")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 26, 1, Bot.GetLevelCRC("26", 1)));}
            if (!Bot.ValidateLevelCRC("26", 2, "79dd093c85872f4f184f13fec6177db4")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 26, 2, Bot.GetLevelCRC("26", 2)));}
            if (!Bot.ValidateLevelCRC("26", 3, "b684eda1eeb81917f04f2ae93377283f")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 26, 3, Bot.GetLevelCRC("26", 3)));}
            if (!Bot.ValidateLevelCRC("27", 1, "d556303e359bca7fba37991f8f8a7b40")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 27, 1, Bot.GetLevelCRC("27", 1)));}
            if (!Bot.ValidateLevelCRC("27", 2, "f62f1aab5eb3bedc0b840ab43f75ccca")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 27, 2, Bot.GetLevelCRC("27", 2)));}
            if (!Bot.ValidateLevelCRC("27", 3, "c502fd34d97ba41686beef65acc853d4")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 27, 3, Bot.GetLevelCRC("27", 3)));}
            if (!Bot.ValidateLevelCRC("28", 1, "21e1ffc07eb0f4234156f4cca580c7cf")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 28, 1, Bot.GetLevelCRC("28", 1)));}
            if (!Bot.ValidateLevelCRC("28", 2, "e0364513a756ade81f728a18299f9a61")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 28, 2, Bot.GetLevelCRC("28", 2)));}
            if (!Bot.ValidateLevelCRC("28", 3, "b570dee985980cb14692c69df0f50bb5")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 28, 3, Bot.GetLevelCRC("28", 3)));}
            if (!Bot.ValidateLevelCRC("29", 1, "dc9568a16810cf1609baac900dbdc188")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 29, 1, Bot.GetLevelCRC("29", 1)));}
            if (!Bot.ValidateLevelCRC("29", 2, "0fb137b3f72d3e73c635a940faa3a5af")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 29, 2, Bot.GetLevelCRC("29", 2)));}
            if (!Bot.ValidateLevelCRC("29", 3, "99736460b4b7d1df3bb16e6442f89870")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 29, 3, Bot.GetLevelCRC("29", 3)));}
            if (!Bot.ValidateLevelCRC("30", 1, "cd52035e229f7095bc550c0a92080b78")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 30, 1, Bot.GetLevelCRC("30", 1)));}
            if (!Bot.ValidateLevelCRC("30", 2, "61a9b2ab32bcbe559914fa8a588dce90")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 30, 2, Bot.GetLevelCRC("30", 2)));}
            if (!Bot.ValidateLevelCRC("30", 3, "48fab63d998c515340e43d102cc247ae")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 30, 3, Bot.GetLevelCRC("30", 3)));}
            if (!Bot.ValidateLevelCRC("31", 1, "81f0deb28fd8b9e35068c35c6f7bb321")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 31, 1, Bot.GetLevelCRC("31", 1)));}
            if (!Bot.ValidateLevelCRC("31", 2, "1ff26eec6e3e65412772a7f4d7e22bb9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 31, 2, Bot.GetLevelCRC("31", 2)));}
            if (!Bot.ValidateLevelCRC("31", 3, "e876271c34fb020336cfd8308e18fd2a")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 31, 3, Bot.GetLevelCRC("31", 3)));}
            if (!Bot.ValidateLevelCRC("32", 1, "3cd8a0c65806aa8b6bdcbfa3a6dd44d1")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 32, 1, Bot.GetLevelCRC("32", 1)));}
            if (!Bot.ValidateLevelCRC("32", 2, "51b9a38cabb4c291dea99fe227224e62")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 32, 2, Bot.GetLevelCRC("32", 2)));}
            if (!Bot.ValidateLevelCRC("32", 3, "e5c6c3fa7cdc33bfc22e5bdcdc629214")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 32, 3, Bot.GetLevelCRC("32", 3)));}
            if (!Bot.ValidateLevelCRC("33", 1, "b91d70ab1e809c75ac2ce584a3ab3351")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 33, 1, Bot.GetLevelCRC("33", 1)));}
            if (!Bot.ValidateLevelCRC("33", 2, "a0c5c795a3e74a5b61c5e7ebd5ef359f")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 33, 2, Bot.GetLevelCRC("33", 2)));}
            if (!Bot.ValidateLevelCRC("33", 3, "8f4efdf1e8fcd408cff767ed3e1cd069")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 33, 3, Bot.GetLevelCRC("33", 3)));}
            if (!Bot.ValidateLevelCRC("34", 1, "c9fe8bf4f8d2f5bd0d1b99c806370ba3")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 34, 1, Bot.GetLevelCRC("34", 1)));}
            if (!Bot.ValidateLevelCRC("34", 2, "6dcedde7d5c91eba203cb0d4d81364a9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 34, 2, Bot.GetLevelCRC("34", 2)));}
            if (!Bot.ValidateLevelCRC("34", 3, "f49c4233f94677eb329d3a691963b675")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 34, 3, Bot.GetLevelCRC("34", 3)));}
            if (!Bot.ValidateLevelCRC("35", 1, "c927138096c7c952e27e568393268086")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 35, 1, Bot.GetLevelCRC("35", 1)));}
            if (!Bot.ValidateLevelCRC("35", 2, "6fa456c292b50754ec92cd1270f4279c")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 35, 2, Bot.GetLevelCRC("35", 2)));}
            if (!Bot.ValidateLevelCRC("35", 3, "b1695477afce0b967e7ce26ec97057e9")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 35, 3, Bot.GetLevelCRC("35", 3)));}
            if (!Bot.ValidateLevelCRC("36", 1, "0046f073b361ddc05d7f5674b1c1daa3")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 36, 1, Bot.GetLevelCRC("36", 1)));}
            if (!Bot.ValidateLevelCRC("36", 2, "bc2dbc0a8523838a9c808325efc8affa")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 36, 2, Bot.GetLevelCRC("36", 2)));}
            if (!Bot.ValidateLevelCRC("36", 3, "81f05bb50573043a7f01508cc2ebe358")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 36, 3, Bot.GetLevelCRC("36", 3)));}
            if (!Bot.ValidateLevelCRC("37", 1, "88d11e02a19f39a3db6345a7a4a78b02")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 37, 1, Bot.GetLevelCRC("37", 1)));}
            if (!Bot.ValidateLevelCRC("37", 2, "d1dc9dd6e8f8da508f7497fd72ad6afc")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 37, 2, Bot.GetLevelCRC("37", 2)));}
            if (!Bot.ValidateLevelCRC("37", 3, "66448f6dc4c5ad791573f6437d5ccedd")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 37, 3, Bot.GetLevelCRC("37", 3)));}
            if (!Bot.ValidateLevelCRC("38", 1, "af82c5616e6fdba14c58ed3d8bc69c14")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 38, 1, Bot.GetLevelCRC("38", 1)));}
            if (!Bot.ValidateLevelCRC("38", 2, "7d08ff26d7d6db913a658422087ca2bf")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 38, 2, Bot.GetLevelCRC("38", 2)));}
            if (!Bot.ValidateLevelCRC("38", 3, "ee090aeb0beadca5732feb7a2f03a08b")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 38, 3, Bot.GetLevelCRC("38", 3)));}
            if (!Bot.ValidateLevelCRC("39", 1, "b63d10e7991ca73810996cd097a275a6")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 39, 1, Bot.GetLevelCRC("39", 1)));}
            if (!Bot.ValidateLevelCRC("39", 2, "7298aba6b82c976e53e73a2e522f1e83")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 39, 2, Bot.GetLevelCRC("39", 2)));}
            if (!Bot.ValidateLevelCRC("39", 3, "ee5311bb42d9db5c9d12ad061e669373")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 39, 3, Bot.GetLevelCRC("39", 3)));}
            if (!Bot.ValidateLevelCRC("40", 1, "490e81a031d3460417075120840bd84f")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 40, 1, Bot.GetLevelCRC("40", 1)));}
            if (!Bot.ValidateLevelCRC("40", 2, "0a243e5023428dd0768b01063743b7c4")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 40, 2, Bot.GetLevelCRC("40", 2)));}
            if (!Bot.ValidateLevelCRC("40", 3, "0cb16ce0264eda77285e5b8e021ee95b")) {Logger.LogError(string.Format("Wrong CRC for level {0}-{1}. Required: {2}", 40, 3, Bot.GetLevelCRC("40", 3))); }

            // Logged once all checks have run, whether or not any of them logged an error above.
            Logger.Log("Bot: CRC OK");
        }
    }
}
