/*
 * Tests ExceptionSerializer.Serialize, which turns an exception into XML. Each exception becomes
 * an ExceptionInformation element with type and message attributes and stack frames, with nested
 * elements for an inner exception and for a ReflectionTypeLoadException's loader exceptions.
 */
using System;
using System.Linq;
using Daltemex.Diagnostics;
using Xunit;

namespace Daltemex.Tests
{
    public class CrashReportTests
    {
        [Fact]
        public void Exception_becomes_an_xml_report_with_its_inner_exception()
        {
            Exception thrown;
            // Throwing and catching gives the exception a stack trace, which a newly constructed
            // one lacks; the frame assertion needs it.
            try { throw new InvalidOperationException("outer", new ArgumentException("inner")); }
            catch (Exception e) { thrown = e; }

            var report = ExceptionSerializer.Serialize(thrown);

            var info = report.Element("ExceptionInformation");
            Assert.Equal("InvalidOperationException", (string)info.Attribute("ExceptionType"));
            Assert.Equal("outer", (string)info.Attribute("Message"));
            Assert.Equal("ArgumentException", (string)info.Element("InnerException").Element("ExceptionInformation").Attribute("ExceptionType"));
            // The frames must include this test method, because it is where the exception was
            // thrown.
            Assert.Contains(info.Element("StackFrames").Elements("StackFrame"), f => f.Value.Contains(nameof(Exception_becomes_an_xml_report_with_its_inner_exception)));
        }

        [Fact]
        public void A_null_exception_is_refused()
        {
            Assert.Throws<ArgumentNullException>(() => ExceptionSerializer.Serialize(null));
        }

        [Fact]
        public void A_type_load_report_keeps_its_loader_exceptions_past_empty_entries()
        {
            // Both arrays start with a null entry. The report has to pass over the null and still
            // contain the TypeLoadException's message.
            var thrown = new System.Reflection.ReflectionTypeLoadException(new[] { typeof(string), null }, new Exception[] { null, new TypeLoadException("missing") });

            var info = ExceptionSerializer.Serialize(thrown).Element("ExceptionInformation");

            Assert.Equal("ReflectionTypeLoadException", (string)info.Attribute("ExceptionType"));
            Assert.Equal("missing", (string)info.Element("LoaderExceptions").Element("LoaderException").Element("ExceptionInformation").Attribute("Message"));
        }
    }
}
