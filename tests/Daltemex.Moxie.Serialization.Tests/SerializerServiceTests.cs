/*
 * Tests SerializerService, which picks registered serializers whose source and target types match
 * a call, along with the XML helpers and invariant text formats. PointXmlSerializer writes a Point
 * as a versioned root element with X and Y attributes and reads it back only when the name and
 * version match. FailingPointSerializer fails or throws, so tests can see how errors are gathered.
 * ContextRequiredSerializer is the Point serializer with a context made mandatory. The registry
 * tests cover choosing a serializer, the exact error texts, registration and the null service. The
 * helper tests cover string and element round trips and input checks, and the last class pins the
 * TimeSpan and DateTime text formats.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Contexts;
using Xunit;

public class Point
{
    public int X { get; set; }
    public int Y { get; set; }
}

/// <summary>Test serializer: Point to &lt;Point Version="1.0" X=".." Y=".."/&gt; and back.</summary>
public class PointXmlSerializer : XmlSerializer
{
    public override Type[] SerializationSourceTypes { get { return new[] { typeof(Point) }; } }
    public override Type[] DeserializationTargetTypes { get { return new[] { typeof(Point) }; } }
    public override bool SerializationRequiresContext { get { return false; } }
    public override bool DeserializationRequiresContext { get { return false; } }

    protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
    {
        var point = (Point)objectToSerialize;
        // A RootElementNameContext replaces the root name; any other context, or none, keeps
        // "Point".
        var name = context is RootElementNameContext ? ((RootElementNameContext)context).RootElementName : "Point";
        // The root element carries version 1.0.
        result = GetRootElement(name, new Version(1, 0));
        result.Add(new XAttribute("X", point.X), new XAttribute("Y", point.Y));
        errors = null;
        return true;
    }

    protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
    {
        // Accepts only a root named Point at version 1.0; a renamed root or another version fails
        // with the message below.
        if (!IsRootElementValid(element, "Point", new Version(1, 0)))
        {
            result = null;
            errors = new[] { "Not a Point 1.0 element." };
            return false;
        }
        // The explicit casts parse each attribute as an int.
        result = new Point { X = (int)element.Attribute("X"), Y = (int)element.Attribute("Y") };
        errors = null;
        return true;
    }
}

/// <summary>Test serializer that always fails (or throws) for Point.</summary>
public class FailingPointSerializer : XmlSerializer
{
    /// <summary>
    /// When true, serializing throws instead of failing with "cannot".
    /// </summary>
    public bool Throw;
    public override Type[] SerializationSourceTypes { get { return new[] { typeof(Point) }; } }
    public override Type[] DeserializationTargetTypes { get { return new[] { typeof(Point) }; } }
    public override bool SerializationRequiresContext { get { return false; } }
    public override bool DeserializationRequiresContext { get { return false; } }

    protected override bool OnTrySerializeToXElement(object objectToSerialize, out XElement result, out string[] errors, object context, ISerializerService serializerService)
    {
        if (Throw) throw new InvalidOperationException("boom");
        result = null;
        errors = new[] { "cannot" };
        return false;
    }

    protected override bool OnTryDeserializeFromXElement(XElement element, Type targetType, out object result, out string[] errors, object context, ISerializerService serializerService)
    {
        result = null;
        errors = new[] { "cannot" };
        return false;
    }
}

public class ContextRequiredSerializer : PointXmlSerializer
{
    /// <summary>
    /// Only serialization demands a context; deserialization keeps the inherited behaviour.
    /// </summary>
    public override bool SerializationRequiresContext { get { return true; } }
}

public class SerializerServiceTests
{
    [Fact]
    public void RegistryChoosesMatchingSerializerAndFirstSuccessWins()
    {
        // The failing serializer is registered first, and the Point serializer after it is tried
        // next.
        var service = new SerializerService(new ISerializer[] { new FailingPointSerializer(), new PointXmlSerializer() });

        object result; string[] errors;
        Assert.True(service.TrySerialize(new Point { X = 3, Y = 4 }, typeof(XElement), out result, out errors, null));
        // The failed attempt's errors are dropped once a later serializer succeeds.
        Assert.Null(errors);
        Assert.Equal("3", ((XElement)result).Attribute("X").Value);

        // An XDocument target also succeeds, with the Point element as its root.
        Assert.True(service.TrySerialize(new Point { X = 3, Y = 4 }, typeof(XDocument), out result, out errors, null));
        Assert.Equal("Point", ((XDocument)result).Root.Name.LocalName);
    }

    [Fact]
    public void RegistryRefusesTypeNoSerializerHandles()
    {
        var service = new SerializerService(new ISerializer[] { new PointXmlSerializer() });

        object result; string[] errors;
        Assert.False(service.TrySerialize("text", typeof(XElement), out result, out errors, null));
        Assert.Null(result);
        // A string matches no serializer's source type, so the result is null and the only error
        // names the type.
        Assert.Equal(new[] { "No ISerializer objects were able to serialize the type 'String'." }, errors);

        // Right source type, unsupported target type.
        Assert.False(service.TryDeserialize(new XElement("Point"), typeof(string), out result, out errors, null));
        // Deserializing into string, which no serializer targets, gives a single error.
        Assert.Single(errors);
    }

    [Fact]
    public void FailuresAndExceptionsOfEverySerializerAreCollected()
    {
        var service = new SerializerService(new ISerializer[] { new FailingPointSerializer(), new FailingPointSerializer { Throw = true } });

        object result; string[] errors;
        Assert.False(service.TrySerialize(new Point(), typeof(XElement), out result, out errors, null));
        // On total failure the summary comes first, followed by each serializer's own errors.
        Assert.Equal("No ISerializer objects were able to serialize the type 'Point'.", errors[0]);
        Assert.Contains("cannot", errors);
        // A thrown exception becomes an error text that starts with a fixed prefix and ends with
        // the exception's message.
        Assert.Contains(errors, e => e.StartsWith("Exception occured while attempting to serialize.") && e.EndsWith("boom"));
    }

    [Fact]
    public void UnregisteredSerializerIsNoLongerChosenAndDuplicatesAreRefused()
    {
        var serializer = new PointXmlSerializer();
        var service = new SerializerService();
        service.RegisterSerializer(serializer);
        // The same instance cannot be registered twice.
        Assert.Throws<ArgumentException>(() => service.RegisterSerializer(serializer));

        // Unregistering returns true and leaves no Point serializer, so the call below fails.
        Assert.True(service.UnregisterSerializer(serializer));
        object result; string[] errors;
        Assert.False(service.TrySerialize(new Point(), typeof(XElement), out result, out errors, null));
    }

    [Fact]
    public void SerializerRefusesMissingContextAndWrongSourceType()
    {
        object result; string[] errors;
        // Called on the serializer directly, without a service and with no context.
        Assert.False(new ContextRequiredSerializer().TrySerialize(new Point(), typeof(XElement), out result, out errors));
        Assert.Equal(new[] { "Serialization requires a context but the context was null." }, errors);

        Assert.False(new PointXmlSerializer().TrySerialize("text", typeof(XElement), out result, out errors));
        // The source-type check names the type it refused.
        Assert.Equal(new[] { "Serializer doesn't support serialization from source type 'String'." }, errors);
    }

    [Fact]
    public void NullSerializerServiceRefuses()
    {
        object result; string[] errors;
        Assert.False(new NullSerializerService().TrySerialize(new Point(), typeof(XElement), out result, out errors, null));
        Assert.Equal(new[] { "SerializerService is a stub." }, errors);
    }
}

public class XmlHelperTests
{
    /// <summary>
    /// One service holding only the Point serializer, shared by the helper tests.
    /// </summary>
    private readonly ISerializerService _Service = new SerializerService(new ISerializer[] { new PointXmlSerializer() });

    [Fact]
    public void XmlStringRoundTrip()
    {
        string xml; string[] errors;
        Assert.True(_Service.TrySerializeToXmlString(new Point { X = -1, Y = 7 }, out xml, out errors));

        Point point;
        // Reads the string back first through the generic helper, then through the one that takes
        // a Type.
        Assert.True(_Service.TryDeserializeFromXmlString<Point>(xml, out point, out errors));
        Assert.Equal(-1, point.X);
        Assert.Equal(7, point.Y);

        object untyped;
        Assert.True(_Service.TryDeserializeFromXmlString(xml, typeof(Point), out untyped, out errors));
        Assert.IsType<Point>(untyped);
    }

    [Fact]
    public void RootElementNameContextRenamesRootAndDeserializerChecksNameAndVersion()
    {
        XElement element; string[] errors;
        Assert.True(_Service.TrySerializeToXElement(new Point(), out element, out errors, new RootElementNameContext("Other")));
        // The context renamed the root, so the element's name is Other.
        Assert.Equal("Other", element.Name.LocalName);

        Point point;
        // The Point serializer refuses the renamed root, and its own message reaches the caller's
        // errors.
        Assert.False(_Service.TryDeserialize<Point>(element, out point, out errors));
        Assert.Contains("Not a Point 1.0 element.", errors);

        // The name is right but the version is not, so it is refused.
        Assert.False(_Service.TryDeserializeFromXmlString<Point>("<Point Version=\"2.0\" X=\"1\" Y=\"1\"/>", out point, out errors));
    }

    [Fact]
    public void XmlStringInputIsCheckedBeforeTheService()
    {
        Point point; string[] errors;
        // Whitespace-only input is refused with a single error before any serializer runs.
        Assert.False(_Service.TryDeserializeFromXmlString<Point>("   ", out point, out errors));
        Assert.Equal(new[] { "toDeserialize is empty." }, errors);

        Assert.False(_Service.TryDeserializeFromXmlString<Point>("<Point", out point, out errors));
        // Unparseable XML is refused, with this error first.
        Assert.Equal("toDeserialize could not be parsed as XML.", errors[0]);
    }

    [Fact]
    public void GenericHelperRefusesResultOfAnotherType()
    {
        string text; string[] errors;
        // The Point serializer produces XML, not a string, so asking for a string fails and the
        // last error reports the type mismatch.
        Assert.False(_Service.TrySerialize<string>(new Point(), out text, out errors));
        Assert.Equal("Result coult not be serialized to type 'String'.", errors[errors.Length - 1]);
    }
}

public class InvariantFormatTests
{
    [Fact]
    public void TimeSpanUsesInvariantFormatWithSign()
    {
        var span = new TimeSpan(1, 2, 3, 4, 500);
        // One day, 2 h, 3 min, 4 s and 500 ms: days are always written, followed by seven
        // fractional digits.
        Assert.Equal("1.02:03:04.5000000", Serializer.ToString(span));
        // Minus ninety minutes: the sign comes first, and zero days are still written.
        Assert.Equal("-0.01:30:00.0000000", Serializer.ToString(TimeSpan.FromMinutes(-90)));

        TimeSpan parsed;
        Assert.True(Serializer.TryParse("-0.01:30:00.0000000", out parsed));
        Assert.Equal(TimeSpan.FromMinutes(-90), parsed);
        // A short form without days and fraction is refused.
        Assert.False(Serializer.TryParse("01:30", out parsed));
    }

    [Fact]
    public void DateTimeRoundTripKeepsKind()
    {
        // A UTC time with 1234567 ticks added after the whole second.
        var utc = new DateTime(2020, 2, 29, 13, 14, 15, DateTimeKind.Utc).AddTicks(1234567);
        var text = Serializer.ToString(utc);
        // Seven fractional digits, then a trailing Z for UTC.
        Assert.Equal("2020-02-29T13:14:15.1234567Z", text);

        DateTime parsed;
        Assert.True(Serializer.TryParse(text, out parsed));
        Assert.Equal(utc, parsed);
        // The Kind survives the round trip.
        Assert.Equal(DateTimeKind.Utc, parsed.Kind);

        // A day-first date form is refused, and the out value is left at its default.
        Assert.False(Serializer.TryParse("29/02/2020", out parsed));
        Assert.Equal(default(DateTime), parsed);
    }
}
