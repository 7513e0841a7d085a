// Stand-in for MonoMod.Cil, over Mono.Cecil: a game method's body read from its assembly, edited
// through a cursor, then compiled into a DynamicMethod.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;
using Mono.Collections.Generic;
using Emit = System.Reflection.Emit;

namespace MonoMod.Cil;

public class ILContext
{
    public delegate void Manipulator(ILContext il);

    static readonly Dictionary<short, Emit.OpCode> opCodes = typeof(Emit.OpCodes).GetFields().Select(f => (Emit.OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
    static readonly List<Delegate> delegates = [];
    readonly MethodBase method;
    public readonly MethodDefinition Method;

    public ILContext(MethodBase method)
    {
        this.method = method;
        Method = (MethodDefinition)ModuleDefinition.ReadModule(method.Module.Assembly.Location).LookupToken(method.MetadataToken);
        // Long forms only: branches then reach past inserted code.
        Method.Body.SimplifyMacros();
    }

    public Collection<Instruction> Instrs => Method.Body.Instructions;

    public override string ToString() => $"{Method.FullName}\n{string.Join("\n", Instrs)}";

    internal Emit.DynamicMethod Compile(Manipulator manipulators)
    {
        manipulators(this);
        Emit.DynamicMethod dm = new(method.Name, (method as MethodInfo)?.ReturnType ?? typeof(void),
            [method.DeclaringType, .. method.GetParameters().Select(p => p.ParameterType)], method.DeclaringType, true);
        Emit.ILGenerator gen = dm.GetILGenerator();
        List<Emit.LocalBuilder> locals = method.GetMethodBody().LocalVariables.Select(v => gen.DeclareLocal(v.LocalType)).ToList();
        Dictionary<Instruction, Emit.Label> labels = Instrs.ToDictionary(i => i, _ => gen.DefineLabel());
        foreach (Instruction i in Instrs)
        {
            gen.MarkLabel(labels[i]);
            Emit.OpCode op = opCodes[i.OpCode.Value];
            switch (i.Operand)
            {
                case null: gen.Emit(op); break;
                case Delegate d: EmitInvoke(gen, d); break;
                case Instruction target: gen.Emit(op, labels[target]); break;
                case ParameterDefinition p: gen.Emit(op, (short)p.Sequence); break;
                case VariableDefinition v: gen.Emit(op, locals[v.Index]); break;
                case int n: gen.Emit(op, n); break;
                case float n: gen.Emit(op, n); break;
                case string s: gen.Emit(op, s); break;
                case MemberReference m:
                    switch (method.Module.ResolveMember(m.MetadataToken.ToInt32()))
                    {
                        case ConstructorInfo c: gen.Emit(op, c); break;
                        case MethodInfo mi: gen.Emit(op, mi); break;
                        case FieldInfo f: gen.Emit(op, f); break;
                        case Type t: gen.Emit(op, t); break;
                    }
                    break;
                default: throw new NotSupportedException($"{i}");
            }
        }
        return dm;
    }

    // Calls d with the arguments on the stack, leaving its result there.
    static void EmitInvoke(Emit.ILGenerator gen, Delegate d)
    {
        MethodInfo invoke = d.GetType().GetMethod("Invoke");
        Emit.LocalBuilder[] args = invoke.GetParameters().Select(p => gen.DeclareLocal(p.ParameterType)).ToArray();
        foreach (Emit.LocalBuilder arg in args.Reverse()) gen.Emit(Emit.OpCodes.Stloc, arg);
        gen.Emit(Emit.OpCodes.Ldsfld, typeof(ILContext).GetField(nameof(delegates), BindingFlags.NonPublic | BindingFlags.Static));
        gen.Emit(Emit.OpCodes.Ldc_I4, delegates.Count);
        delegates.Add(d);
        gen.Emit(Emit.OpCodes.Callvirt, typeof(List<Delegate>).GetMethod("get_Item"));
        gen.Emit(Emit.OpCodes.Castclass, d.GetType());
        foreach (Emit.LocalBuilder arg in args) gen.Emit(Emit.OpCodes.Ldloc, arg);
        gen.Emit(Emit.OpCodes.Callvirt, invoke);
    }
}

public class ILCursor(ILContext context)
{
    public int Index;

    // Moves before the first place where the instructions match the predicates in turn.
    public bool TryGotoNext(params Func<Instruction, bool>[] predicates)
    {
        for (int i = Index; i + predicates.Length <= context.Instrs.Count; i++)
        {
            if (Enumerable.Range(0, predicates.Length).All(j => predicates[j](context.Instrs[i + j])))
            {
                Index = i;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This Emit returns nothing, unlike MonoMod's ILCursor.Emit, which returns the cursor.
    /// </summary>
    public void Emit(OpCode opCode) => context.Instrs.Insert(Index++, Instruction.Create(opCode));

    // The delegate takes its arguments from the stack and leaves its result there.
    public void EmitDelegate<T>(T d) where T : Delegate
    {
        Instruction call = Instruction.Create(OpCodes.Nop);
        call.OpCode = OpCodes.Call;
        call.Operand = d;
        context.Instrs.Insert(Index++, call);
    }
}

public static class InstructionMatching
{
    public static bool MatchStfld<T>(this Instruction instr, string name) =>
        instr.OpCode == OpCodes.Stfld && instr.Operand is FieldReference f && f.Name == name && f.DeclaringType.FullName == typeof(T).FullName.Replace('+', '/');
}
