/*
 * Runs DataBus nodes as several machines on loopback addresses: each test edits one shared config,
 * marks the node to build as current, constructs it, then polls until UDP traffic has landed. The
 * register test checks that a slave's write reaches the others through the master's multicast; the
 * flow test checks which neighbour each flow node passes data to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Garretor.DataLinkBus.Core;
using Garretor.DataLinkBus.DataRegister;
using Garretor.DataLinkBus.DataRegister.Model;
using Xunit;

namespace Garretor.DataLinkBus.Tests
{
    // One class, so the tests that share DataBus's static state run one after the other.
    public class DataBusTests
    {
        private class Entity : DataEntityBase
        {
            public string Text { get; set; }
        }

        /// <summary>
        /// The config is shared and mutated, so the node marked here is the one the following
        /// DataBus is built for.
        /// </summary>
        private static DataBus Bus(DataBusConfig config, int nodeId)
        {
            config.Nodes.ForEach(x => x.IsCurrent = x.NodeId == nodeId);
            return new DataBus(config);
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            // Polls every 20 ms for up to 5 seconds; this final check fails the test on timeout.
            Assert.True(condition());
        }

        [Fact]
        public void WriteOnSlaveReachesMasterAndOtherSlavesThroughMulticast()
        {
            var config = new DataBusConfig
            {
                MultiCastAddress = "239.255.10.1",
                MultiCastPort = 46000,
                Nodes = new List<NodeInfo>
                {
                    new NodeInfo { NodeId = 1, Name = "master", IP = "127.0.0.1", IsMaster = true },
                    new NodeInfo { NodeId = 2, Name = "s2", IP = "127.0.0.1" },
                    new NodeInfo { NodeId = 3, Name = "s3", IP = "127.0.0.1" },
                    new NodeInfo { NodeId = 4, Name = "s4", IP = "127.0.0.2" },
                },
            };
            var registers = new List<IDataRegister>();
            foreach (var node in config.Nodes)
            {
                Bus(config, node.NodeId).InitDataRegister<Entity>();
                // DataBus.DataRegister is static and replaced by each new bus, so it is captured
                // right after each init.
                registers.Add(DataBus.DataRegister);
            }

            // Index 3 is s4, a slave on its own address, so its write must go to the master and
            // come back by multicast.
            registers[3].Write(new Entity { Text = "from s4" });

            WaitFor(() => registers.Take(3).All(x => (x.Data as Entity)?.Text == "from s4"));
            // The static identity belongs to the last bus built.
            Assert.Equal(4, DataBus.NodeID);
            Assert.Equal("s4", DataBus.NodeName);
        }

        [Fact]
        public void SentDataFollowsListOrderThroughTheGroup()
        {
            var config = new DataBusConfig
            {
                MultiChainPort = 46100,
                Nodes = new List<NodeInfo>
                {
                    new NodeInfo { NodeId = 5, Name = "A", IP = "127.0.0.11" },
                    new NodeInfo { NodeId = 1, Name = "B", IP = "127.0.0.13" },
                    new NodeInfo { NodeId = 3, Name = "G2", Group = "g" },
                    new NodeInfo { NodeId = 2, Name = "G1", IP = "127.0.0.12", Group = "g" },
                },
            };
            // G2 and G1, then A and B: the group's last member G1 ends the list and sends nothing.
            foreach (var nodeId in new[] { 2, 5, 1 }) Bus(config, nodeId).InitDataFlow();
            var flows = Enumerable.Range(0, 4).Select(i => DataBus.DataFlowFactory[i]).ToList();
            var received = new string[4];
            for (int i = 0; i < 4; i++)
            {
                // A per-iteration copy, so each handler fills its own slot.
                int index = i;
                flows[i].Received += data => received[index] = Encoding.UTF8.GetString(data);
            }

            for (int i = 0; i < 4; i++) flows[i].Send(Encoding.UTF8.GetBytes("from " + i));

            // Expected chain: flow 2 sends to 3, 3 to 0, 0 to 1; flow 1 ends it, so slot 2 stays
            // null.
            WaitFor(() => received[1] == "from 0" && received[3] == "from 2" && received[0] == "from 3");
            Assert.Null(received[2]);
        }
    }
}
