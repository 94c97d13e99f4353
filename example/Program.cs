// The host's part: a Localp on the in-process interpreter, values stored and read back, a search
// over the loaded assemblies, and one exported-class instance from each part.
extern alias aplclasses7;
extern alias aplclasses3;
extern alias aplclasses4;
extern alias aplclasses2;
extern alias aplclasses6;

using System;
using System.Collections.Generic;
using System.Linq;
using Telsalin;

// Each store below replaces what this Localp held before, so every read shows the value stored
// just above it.
var lp = new Localp(TelsalinLocalBridgeLoader.a);

lp.doubletopock(2.5);
Console.WriteLine($"number: {lp.pocktoobj()}");
lp.stringtopock("hello, APL");
Console.WriteLine($"string: {lp.pocktostring()}");
var obj = new Uri("https://example.org/");
lp.objtopock(obj);
// pocktoobj is called twice here: once for the text, and once to check whether the object read
// back is the very instance stored.
Console.WriteLine($"object: {lp.pocktoobj()} (same instance: {ReferenceEquals(obj, lp.pocktoobj())})");

lp.objtopock(new int[,] { { 1, 2, 3 }, { 4, 5, 6 } });
// squeeze finds min 0 and max 6, so the matrix becomes INT8. resizematrix then keeps the six
// values in ravel order and zero-fills the rest, which should print shape 3x3 and 1 2 3 4 5 6 0 0
// 0.
lp.squeeze();
lp.resizematrix(3, 3);
Console.WriteLine($"matrix: shape {string.Join("x", lp.shape())}, {string.Join(" ", ((int[,])lp.pocktoobj()).Cast<int>())}");

var found = new List<string>();
new AssemblyCache(AppDomain.CurrentDomain.GetAssemblies(), false).SearchPartialMatch("Telsalin.", found);
Console.WriteLine($"types under Telsalin: {string.Join(", ", found)}");

// Each part's constructor takes a handle from its interpreter binding, and the end of each using
// statement releases that handle; the aliases tell apart five assemblies that share one class
// name.
using (new aplclasses7::APLClasses.Primitives()) Console.WriteLine("aplclasses7: Primitives created");
using (new aplclasses3::APLClasses.Primitives()) Console.WriteLine("aplclasses3: Primitives created");
using (new aplclasses4::APLClasses.Primitives()) Console.WriteLine("aplclasses4: Primitives created");
using (new aplclasses2::APLClasses.Primitives()) Console.WriteLine("aplclasses2: Primitives created");
using (new aplclasses6::APLClasses.Primitives()) Console.WriteLine("aplclasses6: Primitives created");
Console.WriteLine("all five disposed");
