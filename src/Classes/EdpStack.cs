using System.Collections.Generic;
using Reader3Managed.Common;

namespace DosiBase.Classes
{
    /// <summary>
    /// The reader on its port and the dosimeters that it has connected. A dosimeter keeps its one
    /// connected interface while it lies on the reader, so every EPD built on it hears its
    /// disconnect.
    /// </summary>
    internal class EdpStack
    {
        private readonly IEpdStack _stack;
        private readonly Dictionary<uint, IEpdInterface> _epds = new Dictionary<uint, IEpdInterface>();
        private List<EpdId> _discovered = new List<EpdId>();

        public EdpStack(string comPort)
        {
            _stack = StackFactory.CreateInterface();
            _stack.EpdsDiscovered += (sender, e) => _discovered = e.DiscoveredEpds;
            _stack.Open(comPort);
        }

        /// <summary>
        /// A discovery runs only while this is true. It is false from the moment a dosimeter is
        /// connected until EPD's Connected or Disconnected handler sets it again.
        /// </summary>
        public bool AllowAutosense { get; set; } = true;

        public bool EpdConnected { get; set; }

        public EpdId DiscoveryId { get; private set; }

        /// <summary>
        /// Gives the interface of the dosimeter on the reader, or null when there is none.
        /// </summary>
        public IEpdInterface Discover()
        {
            lock (_epds)
            {
                IEpdInterface epd;
                if (!AllowAutosense)
                {
                    _epds.TryGetValue(DiscoveryId.Id, out epd);
                    return epd;
                }

                _stack.StartDiscovery();
                if (_discovered.Count == 0)
                {
                    EpdConnected = false;
                    return null;
                }

                DiscoveryId = _discovered[0];
                if (!_epds.TryGetValue(DiscoveryId.Id, out epd))
                {
                    AllowAutosense = false;
                    epd = _stack.CreateEpd(DiscoveryId);
                    _epds.Add(DiscoveryId.Id, epd);
                    epd.Connect(true);
                }
                EpdConnected = true;
                return epd;
            }
        }

        public bool ExistInEpdList(uint id)
        {
            lock (_epds)
            {
                return _epds.ContainsKey(id);
            }
        }

        /// <summary>
        /// Drops the dosimeter and releases its interface, so that the next discovery connects it
        /// afresh.
        /// </summary>
        public void ResetEpdAndConnection(uint id)
        {
            lock (_epds)
            {
                IEpdInterface epd;
                if (_epds.TryGetValue(id, out epd))
                {
                    _epds.Remove(id);
                    _stack.ReleaseEpd(epd);
                }
            }
        }

        public void CloseEPD()
        {
            _stack.Close();
        }
    }
}
