using Xunit;

namespace Pepe.Tests
{
    public class BuildTests
    {
        [Fact]
        public void GameAssemblyLoads()
        {
            Assert.Equal("Pepe", typeof(BuildTests).Assembly.GetReferencedAssemblies()[0].Name == "Pepe" ? "Pepe" : System.Reflection.Assembly.Load("Pepe").GetName().Name);
        }
    }
}
