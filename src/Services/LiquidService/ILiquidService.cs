/*
 * Contract reading a DotLiquid template from a path and rendering it, with optional Hash
 * parameters.
 */
using DotLiquid;

namespace WeldeVik.Services.LiquidService
{
    public interface ILiquidService
    {
        string ReadParseRenderTemplate(string templatePath, Hash parameters);
        string ReadParseRenderTemplate(string templatePath);
    }
}
