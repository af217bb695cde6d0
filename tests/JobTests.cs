/*
 * Round-trips the pilot and event protocol messages through their binary form and checks the
 * schema's descriptors and JSON mapping. Each binary test builds a message with nested, repeated
 * and map fields and passes it through RoundTrip, which serializes, parses and asserts equality.
 * It then spot-checks a few fields on the parsed copy. The schema test ties the generated types to
 * their file descriptors and import lists, and runs one bet through the JSON formatter and parser.
 */
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;

namespace ZalmeNo.Internal.Proto.CubeGames.Tests {
  public class JobTests {
    /// <summary>
    /// Returns the parsed copy rather than the original, so the caller's later asserts read values
    /// that crossed the wire. Assert.Equal uses the generated message equality, which compares
    /// every field, including nested and repeated ones.
    /// </summary>
    static T RoundTrip<T>(T message, MessageParser<T> parser) where T : IMessage<T> {
      var parsed = parser.ParseFrom(message.ToByteArray());
      Assert.Equal(message, parsed);
      return parsed;
    }

    [Fact]
    public void PilotMessagesRoundTrip() {
      var request = new PPilotGameRequest {
        Token = ByteString.CopyFromUtf8("token"),
        Trx = ByteString.CopyFromUtf8("trx-1"),
        Bet = new PPilotBet { Place = 1, Bet = 500, Currency = "EUR", Status = PPilotBetStatus.Accept },
      };
      Assert.Equal(500UL, RoundTrip(request, PPilotGameRequest.Parser).Bet.Bet);

      var response = new PPilotGameResponse {
        Status = PPilotStatus.Ok,
        State = new PPilotState { Id = 7, Tick = 3, MultAccel = 1.5f, IsTurbo = true },
        Bets = { new PPilotBet { Place = 1, Bet = 100 }, new PPilotBet { Place = 2, Bet = 200, Status = PPilotBetStatus.Error } },
        Bots = { new PPilotBot { Id = 9, Name = "bot", Win = 250, IsPlayer = false } },
        History = { 120, -1, 305 },
        Event = new PPilotEvent { Id = 4, BalanceEvent = new PPilotEventBalance { Place = 1, Amount = -100 } },
      };
      var parsed = RoundTrip(response, PPilotGameResponse.Parser);
      // The -1 entry checks that a negative value in the repeated History field survives encoding.
      Assert.Equal(new long[] { 120, -1, 305 }, parsed.History);
      Assert.Equal(PPilotBetStatus.Error, parsed.Bets[1].Status);
    }

    [Fact]
    public void EventMessagesRoundTrip() {
      var account = new PEventConfigurationAccount { PresetName = "preset", Currency = "EUR" };
      // Services is a map keyed by integer. The two entries set different fields, so each value
      // must round-trip on its own.
      account.Services.Add(1, new PConfigurationDeviceService { IsActive = true, Bets = { 10, 20 } });
      account.Services.Add(2, new PConfigurationDeviceService { Generator = "pilot", DefaultBet = 10 });
      var request = new PEventInternalRequest {
        DeviceId = 42,
        Billing = new PEventBilling { Trx = ByteString.CopyFromUtf8("b-1"), Currency = "EUR", Delta = new PBillingCounter() },
        Game = new PEventGame { Bet = 100, Win = 250, Events = { "start", "end" } },
        DeviceList = { ByteString.CopyFromUtf8("d1"), ByteString.CopyFromUtf8("d2") },
        Configuration = new PEventConfiguration { Device = account },
      };
      var parsed = RoundTrip(request, PEventInternalRequest.Parser);
      Assert.Equal("pilot", parsed.Configuration.Device.Services[2].Generator);

      var response = new PEventInternalResponse {
        Status = PEventStatus.PQueueCashDeskStatusError,
        StatusDescription = "queue down",
        Devices = { new PEventDevice { Id = 1, Token = ByteString.CopyFromUtf8("t1") }, new PEventDevice { Id = 2, Config = account } },
      };
      var parsedResponse = RoundTrip(response, PEventInternalResponse.Parser);
      // The cast pins the error status to the numeric value 500, so renumbering that enum value
      // would break this assertion.
      Assert.Equal(500, (int)parsedResponse.Status);
      Assert.Equal(2, parsedResponse.Devices[1].Config.Services.Count);
    }

    [Fact]
    public void SchemaBindsTypesAndJson() {
      // Assert.Same requires the very same descriptor instance, not just an equal one.
      Assert.Same(CubegamesPilotReflection.Descriptor, PPilotGameRequest.Descriptor.File);
      Assert.Same(CubegamesEventsReflection.Descriptor, PEventInternalRequest.Descriptor.File);
      // The import lists are compared in order, so reordering a file's imports fails this test.
      Assert.Equal(new[] { "cubegames_common.proto", "cubegames_state.proto" }, CubegamesEventsReflection.Descriptor.Dependencies.Select(d => d.Name));
      Assert.Equal(new[] { "cubegames_events.proto", "cubegames_common.proto" }, CubegamesPilotReflection.Descriptor.Dependencies.Select(d => d.Name));
      Assert.Equal(typeof(PPilotBetStatus), CubegamesPilotReflection.Descriptor.FindTypeByName<EnumDescriptor>("PPilotBetStatus").ClrType);

      var bet = new PPilotBet { Place = 2, StateId = 11, Status = PPilotBetStatus.Win };
      var json = JsonFormatter.Default.Format(bet);
      // The quoted 11 shows StateId is written as a JSON string, as proto3 JSON does for 64-bit
      // integers. The enum is written by its full value name, not its number.
      Assert.Contains("\"stateId\": \"11\"", json);
      Assert.Contains("\"P_PILOT_BET_STATUS_WIN\"", json);
      Assert.Equal(bet, JsonParser.Default.Parse<PPilotBet>(json));
    }
  }
}
