/*
 * Round-trips the container through a MemoryStream: it is written with BinaryWriter, read back
 * through the BinaryReader constructor, and any bytes left over are counted. The theory builds one
 * container per transport type and fills the payload object the factory made for it. It then
 * checks the header fields and the payload contents on the received copy. Other tests cover null
 * strings, the default type of the two-argument constructor, and an unknown type code. The class
 * joins the CellLocation collection, so it does not run at the same time as the cell tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;
using Xunit;

/// <summary>
/// The Dedicated Data Pipe wire format as 037/047 use it: a container written with its payload and
/// read back from the bytes, for every payload type the factory knows.
/// </summary>
[Collection("CellLocation")]
public class WireFormatTests
{
    /// <summary>
    /// Unread must be 0, meaning the reader takes exactly the bytes the writer put out. A field
    /// written but not read, or read but not written, shows up as a difference or a failed read.
    /// </summary>
    private static DedicatedTransportContainer RoundTrip(DedicatedTransportContainer sent, out long unread)
    {
        var stream = new MemoryStream();
        sent.Write(new BinaryWriter(stream));
        stream.Position = 0;
        var received = new DedicatedTransportContainer(new BinaryReader(stream));
        unread = stream.Length - stream.Position;
        return received;
    }

    /// <summary>
    /// Fixed values for one subscribe request, checked again by AssertRequest after the round trip.
    /// </summary>
    private static DedicatedSubscribeRequest Request()
    {
        return new DedicatedSubscribeRequest
        {
            Guid = "item-guid", ItemLocator = "/Folder/Item", SubscribedFields = 7, PermissionCrc = 9,
            CrcValues = new CrcValuesHolder(1, 2, 3, 4, 5, 6), LoggedInUser = "alice", ResponseGuid = "resp"
        };
    }

    /// <summary>
    /// One item with a name, value, id, CRC, locator and change time, wrapped with update flags and
    /// an update type, all checked again by AssertPayload.
    /// </summary>
    private static ItemPayload Payload()
    {
        var item = new DataItem { Name = "Price", Value = "12.5", Guid = "g-1", Id = 42, CrcValue = 77UL, Locator = "/Sheet/Price" };
        item.LastChangeToValue = new DateTime(2024, 5, 6, 7, 8, 9);
        return new ItemPayload { Item = item, UpdateFlags = 3, UpdateType = "Update" };
    }

    [Theory]
    [InlineData(DedicatedTransportDataType.DataPipeCommand)]
    [InlineData(DedicatedTransportDataType.DataPipeSheet)]
    [InlineData(DedicatedTransportDataType.DataPipeSubscribe)]
    [InlineData(DedicatedTransportDataType.DataPipeBatchResponse)]
    [InlineData(DedicatedTransportDataType.DataPipeBatchSubscribe)]
    [InlineData(DedicatedTransportDataType.DataPipeBatchUnsubscribe)]
    [InlineData(DedicatedTransportDataType.DataPipeBatchResolveResponse)]
    [InlineData(DedicatedTransportDataType.DataPipeBatchResolveSubscribe)]
    public void ContainerIsWrittenAndReadBackForEachPayloadType(DedicatedTransportDataType type)
    {
        var sent = new DedicatedTransportContainer(type, "rid-1", "machine-a") { ResponseTicket = "ticket", IsRedirected = true };
        // The factory already holds a payload object matching the type given to the constructor,
        // so only the lists it carries are filled here.
        object payload = sent.TelvidorDataTypeFactory.TelvidorType;
        // A payload of none of these classes gets only the header and runtime type checks.
        if (payload is DedicatedCommand command)
            command.CmdInfo.CommandData.Add(new DedicatedCommandData("Start", "now"));
        if (payload is DedicatedTransportSheet sheet)
            sheet.Cells.Add(new TelvidorCellItem { Cell = "B12", IdType = 2, Value = "hello", StateChange = TelvidorCellChangeState.Modify });
        if (payload is DedicatedTransportSubscribe subscribe)
            subscribe.SubscribeRequest.Add(Request());
        if (payload is DedicatedTransportResolveSubscribe resolve)
            resolve.SubscribeRequest.Add(Request());
        if (payload is DedicatedBatchResponse batch)
            batch.Items.Add(Payload());
        if (payload is DedicatedBatchResolveResponse resolved)
            resolved.Items.Add(Payload());

        long unread;
        var received = RoundTrip(sent, out unread);

        Assert.Equal(0, unread);
        Assert.Equal(type, received.DataType);
        Assert.Equal("ticket", received.ResponseTicket);
        Assert.True(received.IsRedirected);
        Assert.Equal("machine-a", received.InitiatingMachine);
        Assert.Equal("rid-1", received.SourceRid);

        object back = received.TelvidorDataTypeFactory.TelvidorType;
        // The reader must rebuild the same payload class from the type code.
        Assert.IsType(payload.GetType(), back);
        switch (back)
        {
            case DedicatedCommand c:
                // DataPipeBatchUnsubscribe carries a DedicatedCommand with CommandType 5, while
                // DataPipeCommand keeps 0.
                Assert.Equal(type == DedicatedTransportDataType.DataPipeBatchUnsubscribe ? 5 : 0, c.CommandType);
                Assert.Equal("now", c.CmdInfo.CommandData.Single(d => d.Item == "Start").Value);
                break;
            case DedicatedTransportSheet s:
                var cell = s.Cells.Single();
                Assert.Equal("B12", cell.Cell);
                Assert.Equal(2, cell.IdType);
                Assert.Equal("hello", cell.Value);
                Assert.Equal(TelvidorCellChangeState.Modify, cell.StateChange);
                break;
            case DedicatedTransportSubscribe sub:
                AssertRequest(sub.SubscribeRequest.Single());
                break;
            case DedicatedTransportResolveSubscribe res:
                AssertRequest(res.SubscribeRequest.Single());
                break;
            case DedicatedBatchResponse b:
                AssertPayload(b.Items.Single());
                break;
            case DedicatedBatchResolveResponse r:
                AssertPayload(r.Items.Single());
                break;
        }
    }

    private static void AssertRequest(IDedicatedSubscribeRequest r)
    {
        Assert.Equal("item-guid", r.Guid);
        Assert.Equal("/Folder/Item", r.ItemLocator);
        Assert.Equal(7u, r.SubscribedFields);
        Assert.Equal(9u, r.PermissionCrc);
        Assert.Equal("alice", r.LoggedInUser);
        Assert.Equal("resp", r.ResponseGuid);
        // Constructor order is name, value list, child list, system, user, value.
        var crc = r.CrcValues;
        // The six CRC values are compared in order, so swapping two fields on the wire fails here.
        Assert.Equal(new ulong[] { 1, 2, 3, 4, 5, 6 },
            new[] { crc.CrcName, crc.CrcValueList, crc.CrcChildList, crc.CrcSystemMetaData, crc.CrcUserMetaData, crc.CrcValue });
    }

    private static void AssertPayload(ItemPayload p)
    {
        Assert.Equal(3u, p.UpdateFlags);
        Assert.Equal("Update", p.UpdateType);
        Assert.Equal("Price", p.Item.Name);
        Assert.Equal("12.5", p.Item.Value);
        Assert.Equal(42, p.Item.Id);
        Assert.Equal(77UL, p.Item.CrcValue);
        Assert.Equal("/Sheet/Price", p.Item.Locator);
        // DateTime equality ignores Kind, so only the ticks are compared.
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), p.Item.LastChangeToValue);
    }

    [Fact]
    public void BatchItemWithUnsetStringsGoesOutEmpty()
    {
        var sent = new DedicatedTransportContainer(DedicatedTransportDataType.DataPipeBatchResponse, "rid-1", "machine-a");
        var payload = Payload();
        // Null Owner and SystemMetaData are written out as empty strings, so the reader gets
        // string.Empty, not null.
        payload.Item.Owner = null;
        payload.Item.SystemMetaData = null;
        ((DedicatedBatchResponse)sent.TelvidorDataTypeFactory.TelvidorType).Items.Add(payload);

        long unread;
        var received = RoundTrip(sent, out unread);

        var item = ((DedicatedBatchResponse)received.TelvidorDataTypeFactory.TelvidorType).Items.Single().Item;
        Assert.Equal("Price", item.Name);
        Assert.Equal(string.Empty, item.Owner);
        Assert.Equal(string.Empty, item.SystemMetaData);
    }

    [Fact]
    public void SubscribeConstructorBuildsABatchSubscribeAndNullsGoOutEmpty()
    {
        // Given two nulls, this constructor sets the type to DataPipeBatchSubscribe, and both null
        // strings go out empty.
        var sent = new DedicatedTransportContainer(null, null);
        long unread;
        var received = RoundTrip(sent, out unread);

        Assert.Equal(DedicatedTransportDataType.DataPipeBatchSubscribe, received.DataType);
        Assert.Equal(string.Empty, received.SourceRid);
        Assert.Equal(string.Empty, received.InitiatingMachine);
    }

    [Fact]
    public void UnknownPayloadTypeInTheStreamCannotBeRead()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        // The header is written by hand in the order the reader takes it: empty strings and false
        // flags, then 99 as the type code, which no payload type matches.
        writer.Write(""); writer.Write(""); writer.Write(false); writer.Write(false); writer.Write(""); writer.Write("");
        writer.Write(99);
        stream.Position = 0;

        // The reader has no payload for that code and throws NullReferenceException.
        Assert.Throws<NullReferenceException>(() => new DedicatedTransportContainer(new BinaryReader(stream)));
    }
}
