// This file gives picked files their contents: on plain net10.0, Essentials' FileResult.OpenReadAsync
// is the portable build's "not implemented", and the platform's part of it (FileBase's internal
// PlatformOpenReadAsync) is what a platform supplies. The device stand-in supplies it as a platform
// build would: a FileResult type, made at run time, whose PlatformOpenReadAsync opens the file at
// FullPath. (Being made at run time, its assembly may say IgnoresAccessChecksTo Essentials, which
// lets it override that internal member.)
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Maui.Storage;

namespace PeltaVex.Host
{
    public static class HostFileResult
    {
        private static readonly Lazy<ConstructorInfo> Constructor = new(MakeType);

        /// <summary>A picked file: FullPath and FileName as Essentials gives them, OpenReadAsync reading the file.</summary>
        public static FileResult Create(string fullPath) => (FileResult)Constructor.Value.Invoke(new object[] { fullPath });

        private static ConstructorInfo MakeType()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PeltaVex.Host.Files"), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule("PeltaVex.Host.Files");

            // The runtime knows the attribute by its name; the assembly defines its own.
            var attribute = module.DefineType("System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute",
                TypeAttributes.Public | TypeAttributes.Class, typeof(Attribute));
            var attributeConstructor = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) });
            var il = attributeConstructor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes)!);
            il.Emit(OpCodes.Ret);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(attribute.CreateType()!.GetConstructor(new[] { typeof(string) })!,
                new object[] { typeof(FileBase).Assembly.GetName().Name! }));

            var type = module.DefineType("HostFileResult", TypeAttributes.Public | TypeAttributes.Class, typeof(FileResult));
            var constructor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) });
            il = constructor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string) })!);
            il.Emit(OpCodes.Ret);

            var platformOpenRead = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
            var openRead = type.DefineMethod(platformOpenRead.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig,
                typeof(Task<Stream>), Type.EmptyTypes);
            il = openRead.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath))!.GetGetMethod()!);
            il.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead), new[] { typeof(string) })!);
            il.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(typeof(Stream)));
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(openRead, platformOpenRead);

            return type.CreateType()!.GetConstructor(new[] { typeof(string) })!;
        }
    }
}
