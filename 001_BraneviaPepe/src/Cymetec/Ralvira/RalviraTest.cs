/*
 * ScriptableObject holding a recorded list of Ralvira commands and replay settings. The runtime
 * command list is created empty on first access; InstantiateCommands rebuilds it by instantiating
 * each serialized entry, and AddCommand appends to it, optionally first inserting a wait equal to
 * the time since the previous command.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.Ralvira
{

    [CreateAssetMenu]
    public class RalviraTest : ScriptableObject
    {
        [SerializeField, HideInInspector] private List<RalviraCommand> _serializedCommands;
        [SerializeField] private bool _recordWaits;
        [SerializeField] private bool _preferIndexedCollectionTargeting;
        [SerializeField] private bool _preferButtonLabelClicks = true;
        [SerializeField] private string _sceneName;

        [SerializeField]
        private float _minSecondsBetweenClicks = 0.81f;[SerializeField]
        private int _testRepeatCount = 1;[SerializeField]
        private string _xUnitOutputFilename;

        /// <summary>
        /// Runtime list, kept apart from _serializedCommands; the Commands getter creates it when
        /// null.
        /// </summary>
        private List<RalviraCommand> _commands;
        private float _previousCommandTime;

        private int _origScreenWidth;

        private int _origScreenHeight;

        public static RalviraTest Instantiate()
        {
            var t = CreateInstance<RalviraTest>();
            t._serializedCommands = new List<RalviraCommand>();
            return t;
        }

        public void SerializeCommands()
        {
        }

        public List<RalviraCommand> Commands
        {
            get
            {
                if (_commands == null)
                {
                    _commands = new List<RalviraCommand>();
                }
                return _commands;
            }
        }

        /// <summary>
        /// Clears first, so calling it twice does not duplicate commands.
        /// </summary>
        private void InstantiateCommands()
        {
            Commands.Clear();
            // A null serialized list leaves Commands empty rather than throwing.
            if (_serializedCommands != null)
            {
                for (int i = 0; i < _serializedCommands.Count; i++)
                {
                    Commands.Add(_serializedCommands[i].Instantiate());
                }
            }
        }

        public void AddWait()
        {
            // Timeout uses the same seconds as the waits AddCommand records.
            var command = new WaitCommand {Timeout = 1};
            AddCommand(command);
        }

        public int TestRepeatCount
        {
            get
            {
                return _testRepeatCount;
            }
        }

        private void AddCommand(RalviraCommand command)
        {
            if (_recordWaits)
            {
                var waitCommand = new WaitCommand();
                // Example: previous command at 3.2 s and now 5.0 s gives a 1.8 s wait;
                // _previousCommandTime starts at 0, so the first recorded wait spans from game
                // start.
                waitCommand.Timeout = Time.time - _previousCommandTime;
                Commands.Add(waitCommand);
            }

            Commands.Add(command);
            // Stamped after adding, so the next recorded wait measures from this command.
            _previousCommandTime = Time.time;
            SerializeCommands();
        }

        public void RemoveCommand(int index)
        {
            // RemoveAt throws ArgumentOutOfRangeException for an index outside the list.
            Commands.RemoveAt(index);
            SerializeCommands();
        }
    }
}
