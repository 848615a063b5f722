using System.IO;
using DotLiquid;

namespace WeldeVik.Services.LiquidService
{
    /// <summary>
    /// Reads a DotLiquid template from a path relative to the working directory, parses it and renders it.
    /// </summary>
    public class LiquidService : ILiquidService
    {
        public string ReadParseRenderTemplate(string templatePath, Hash parameters)
        {
            Template template = Template.Parse(File.ReadAllText(templatePath));
            return template.Render(parameters);
        }

        public string ReadParseRenderTemplate(string templatePath)
        {
            return ReadParseRenderTemplate(templatePath, new Hash());
        }
    }
}
