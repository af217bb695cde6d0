/*
 * Checks rules that cover every message type of the events and pilot files, and that malformed
 * input is refused. The field-number test fills each field of a fresh message with a value from
 * NonDefault and serializes it. It then reads the field numbers of the tags on the wire, requires
 * them to match the descriptor's field numbers, and requires the bytes to parse back equal. The
 * refusal test feeds in a truncated message, a null string and JSON with an unknown field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;

namespace ZalmeNo.Internal.Proto.CubeGames.Tests {
  public class RuleTests {
    /// <summary>
    /// Picks a value that differs from the proto3 default of the field's type, so the field is
    /// written out. Message types fall to the default case and get an empty instance parsed from no
    /// bytes.
    /// </summary>
    static object NonDefault(FieldDescriptor field) {
      switch (field.FieldType) {
        case FieldType.Bool: return true;
        case FieldType.Int32: case FieldType.SInt32: case FieldType.SFixed32: return 1;
        case FieldType.Int64: case FieldType.SInt64: case FieldType.SFixed64: return 1L;
        case FieldType.UInt32: case FieldType.Fixed32: return 1U;
        case FieldType.UInt64: case FieldType.Fixed64: return 1UL;
        case FieldType.Float: return 1F;
        case FieldType.Double: return 1D;
        case FieldType.String: return "x";
        case FieldType.Bytes: return ByteString.CopyFromUtf8("x");
        case FieldType.Enum: return Enum.ToObject(field.EnumType.ClrType, 1);
        default: return field.MessageType.Parser.ParseFrom(ByteString.Empty);
      }
    }

    [Fact]
    public void GeneratedCodeWritesTheDescriptorsFieldNumbers() {
      var messages = CubegamesEventsReflection.Descriptor.MessageTypes.Concat(CubegamesPilotReflection.Descriptor.MessageTypes);
      foreach (var descriptor in messages) {
        var message = descriptor.Parser.ParseFrom(ByteString.Empty);
        foreach (var field in descriptor.Fields.InDeclarationOrder()) {
          var value = field.Accessor.GetValue(message);
          // A map's entry type holds the key as field 1 and the value as field 2.
          if (field.IsMap) {
            ((IDictionary)value)[NonDefault(field.MessageType.FindFieldByNumber(1))] = NonDefault(field.MessageType.FindFieldByNumber(2));
          } else if (field.IsRepeated) {
            ((IList)value).Add(NonDefault(field));
          } else {
            field.Accessor.SetValue(message, NonDefault(field));
          }
        }
        var bytes = message.ToByteArray();
        var found = new SortedSet<int>();
        var input = new CodedInputStream(bytes);
        // Reads tags until ReadTag returns 0 at the end of input, skipping each value. The set
        // collapses repeated and map entries that share a field number.
        for (uint tag; (tag = input.ReadTag()) != 0; input.SkipLastField()) {
          found.Add(WireFormat.GetTagFieldNumber(tag));
        }
        Assert.Equal(descriptor.Fields.InFieldNumberOrder().Select(f => f.FieldNumber), found);
        Assert.Equal(message, descriptor.Parser.ParseFrom(bytes));
      }
    }

    [Fact]
    public void BadInputIsRefused() {
      var response = new PPilotGameResponse { Status = PPilotStatus.Ok, Event = new PPilotEvent { Id = 3, Take = new PPilotEventTake() } };
      var bytes = response.ToByteArray();
      Assert.Throws<InvalidProtocolBufferException>(() => PPilotGameResponse.Parser.ParseFrom(bytes.AsSpan(0, bytes.Length - 1).ToArray()));
      Assert.Throws<ArgumentNullException>(() => new PPilotBet().Currency = null);
      Assert.Throws<InvalidProtocolBufferException>(() => JsonParser.Default.Parse<PPilotBet>("{\"place\": 1, \"odds\": 2}"));
    }
  }
}
