// Starts one node of a node list: dotnet run example/Node.cs -- example/nodes.json 1
#:project ../src/Garretor.DataLinkBus.csproj
#:property PublishAot=false
using System.Text;
using System.Text.Json;
using Garretor.DataLinkBus.Core;
using Garretor.DataLinkBus.DataRegister.Model;

// args[0] is the path of the JSON node list, and the ! assumes it deserializes to a config.
var config = JsonSerializer.Deserialize<DataBusConfig>(File.ReadAllText(args[0]))!;
int nodeId = int.Parse(args[1]);
// Only the node whose NodeId equals args[1] is marked current; an id missing from the list leaves
// none current.
config.Nodes.ForEach(x => x.IsCurrent = x.NodeId == nodeId);
new DataBus(config).InitDataRegister<Message>().InitDataFlow();
DataBus.DataFlow.Received += data => Console.WriteLine($"received: {Encoding.UTF8.GetString(data)}");
Console.WriteLine($"node {DataBus.NodeID} ({DataBus.NodeName}) started; commands: write TEXT, send TEXT, read");

string? line;
while ((line = Console.ReadLine()) != null)
{
    // The slice drops the command and its space, so "write hi" stores "hi"; a slave's write goes
    // to the master, so read shows it only after the master multicasts it back.
    if (line.StartsWith("write ")) DataBus.DataRegister.Write(new Message { Text = line[6..] });
    else if (line.StartsWith("send ")) DataBus.DataFlow.Send(Encoding.UTF8.GetBytes(line[5..]));
    else if (line == "read") Console.WriteLine($"register: {(DataBus.DataRegister.Data as Message)?.Text}");
}

class Message : DataEntityBase
{
    public string? Text { get; set; }
}
