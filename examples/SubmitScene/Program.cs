// Plays the part of 3ds Max's submission script: creates Garnonex.SubmitMax from Garnonex.dll as
// MAXScript does, and submits a scene to the render farm with a render template.
// Usage: SubmitScene.exe SCENE.max [TEMPLATE.cfg] ["3ds Max VERSION"]
using System;
using System.IO;
using System.Reflection;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: SubmitScene.exe SCENE.max [TEMPLATE.cfg] [\"3ds Max 2018\"]");
            return 2;
        }
        string here = AppDomain.CurrentDomain.BaseDirectory;
        string scene = Path.GetFullPath(args[0]);
        string template = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(here, "render.cfg"));
        string maxVersion = args.Length > 2 ? args[2] : "3ds Max 2018";

        object submitMax = Assembly.LoadFrom(Path.Combine(here, "Garnonex.dll")).CreateInstance("Garnonex.SubmitMax");
        Call(submitMax, "initCon");
        Console.WriteLine("client: " + ((string)Call(submitMax, "isClient")).Trim());
        submitMax.GetType().GetProperty("MaxFile").SetValue(submitMax, scene);
        Console.WriteLine("remote path of texture.jpg: " + Call(submitMax, "analysePath", "texture.jpg"));
        Console.WriteLine("result: " + Call(submitMax, "subTask", scene, maxVersion, template));
        return 0;
    }

    static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method).Invoke(target, args);
    }
}
