/*
 * Checks that a plugin Payload keeps its device ID, event string and variables through ToXml and
 * FromXml, including characters that XML must escape, and checks the Lua text that ToLuaString
 * writes.
 */
using Chipmunk.Plugins;
using Xunit;

namespace Chipmunk.Tests.Plugins
{
	public class PayloadTests
	{
		[Fact]
		public void PayloadSurvivesXmlWithItsVariables()
		{
			Payload payload = new Payload(12, "Button <1>");
			payload.Variables.Add(new Variable("Room", "Den & Hall"));
			payload.Variables.Add(new Variable("Level", "7"));

			Payload back = Payload.FromXml(payload.ToXml());

			Assert.Equal(12, back.DeviceID);
			Assert.Equal("Button <1>", back.EventString);
			Assert.Equal(2, back.Variables.Count);
			Assert.Equal("Den & Hall", back.Variables["Room"].Value);
			// Looking up a variable name that does not exist gives null instead of throwing.
			Assert.Null(back.Variables["Missing"]);
			Assert.Equal(payload, back);
		}

		[Fact]
		public void ToLuaStringGivesTheLastPayloadTable()
		{
			Payload payload = new Payload(3, "It's up");
			payload.Variables.Add(new Variable("Name", "x"));

			string lua = payload.ToLuaString();

			// The apostrophe is escaped with a backslash inside the single-quoted Lua string, and
			// the variables appear after the empty Variables table.
			Assert.StartsWith("LastPayload = {DeviceID=3,EventString='It\\'s up',Variables={}};", lua);
			Assert.Contains("'Name'", lua);
		}
	}
}
