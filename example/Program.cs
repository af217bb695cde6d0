using System;
using System.Linq;
using Google.Protobuf;
using ZalmeNo.Internal.Proto.CubeGames;

// Pilot protocol: a client's bet request, to bytes and back.
var bet = new PPilotGameRequest {
  Token = ByteString.CopyFromUtf8("player-token"),
  Bet = new PPilotBet { Place = 1, Bet = 500, Currency = "EUR" },
};
// Prints the parsed copy rather than the original, so the output shows what survived encoding.
Console.WriteLine($"pilot request: {PPilotGameRequest.Parser.ParseFrom(bet.ToByteArray())}");

// Event protocol: a billing event and the queue's answer, the same way.
var request = new PEventInternalRequest {
  DeviceId = 42,
  Billing = new PEventBilling { Trx = ByteString.CopyFromUtf8("trx-1"), Currency = "EUR" },
  Game = new PEventGame { Bet = 500, Win = 1250 },
};
var response = new PEventInternalResponse { DeviceId = 42, Status = PEventStatus.PQueueCashDeskStatusOk };
Console.WriteLine($"event request: {PEventInternalRequest.Parser.ParseFrom(request.ToByteArray())}");
Console.WriteLine($"event response: {PEventInternalResponse.Parser.ParseFrom(response.ToByteArray())}");

// Schema: each file's descriptor, its imports and its messages, and JSON through it.
foreach (var file in new[] { CubegamesEventsReflection.Descriptor, CubegamesPilotReflection.Descriptor }) {
  // Dependencies are the imported files in import order; pilot lists events first.
  Console.WriteLine($"{file.Name}: imports {string.Join(", ", file.Dependencies.Select(d => d.Name))}; {file.MessageTypes.Count} messages");
}
// Proto JSON uses lowerCamelCase names, and 64-bit integers such as the bet amount are written as
// strings.
Console.WriteLine($"bet as JSON: {JsonFormatter.Default.Format(bet.Bet)}");
