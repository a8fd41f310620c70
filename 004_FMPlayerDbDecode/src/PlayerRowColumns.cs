/*
 * Fans one batch of player rows out to as many as 730 column writers. AppendBatch walks the
 * columns array from index 0 to 729. For each slot that holds a column, it calls the writer whose
 * number equals the index, passing that column along with the unchanged first, rows and count
 * arguments. A null slot skips its writer, so the caller picks which columns get the batch by
 * which slots it fills. The writers run one after another in ascending index order, and the
 * caller's array is the only state the calls share.
 */
using System.Runtime.CompilerServices;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

/// <summary>Per-<see cref="PlayerRow"/>-field column-append writers: every column that is
///   present is filled by its own field writer.</summary>
internal static partial class PlayerRowColumns
{
    /// <summary>
    /// AggressiveOptimization makes the JIT compile this method fully optimized on its first call
    /// instead of starting it in a quick, lightly optimized tier. It also takes the method out of
    /// tiered compilation, so it is not recompiled later.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    internal static void AppendBatch(CareerColumn[] columns, int first, global::IxreVia.Contracts.PlayerRow[] rows, int count)
    {
        // The slot is read into a local once, and both the null test and the call use that copy.
        // The writer therefore receives exactly the reference that passed the test, even if the
        // array element is replaced in between. A null columns array throws NullReferenceException
        // on this first read, before any writer has run.
        CareerColumn column = columns[0];
        // The `is not null` pattern is a plain reference comparison that never invokes a
        // user-defined == or != operator. The only thing that decides whether a writer runs is
        // whether the slot holds an object.
        if (column is not null)
        {
            // The arguments go through unchanged: with first = 10 and count = 4, this call and
            // every later writer call receive 10, the same rows array and 4. A count of 0 is not
            // short-circuited, so every present column's writer is still invoked with it.
            Write0(column, first, rows, count);
        }
        // The same local is reused for every slot and overwritten before each use. The only thing
        // that carries from slot 0 into slot 1 is that slot 0's writer, if it ran, has already
        // returned.
        column = columns[1];
        if (column is not null)
        {
            // Writers never overlap; Write1 starts only after Write0 has returned. If a writer
            // throws, the exception leaves AppendBatch at once and nothing is caught or undone.
            // Columns at lower indices have already been handed the batch, while this slot and
            // every higher one have not.
            Write1(column, first, rows, count);
        }
        column = columns[2];
        if (column is not null)
        {
            // Worked example: if only slots 0, 2 and 5 hold columns, the calls made are Write0,
            // Write2 and Write5 in that order. Each of the other 727 slots costs one array read
            // and one null test.
            Write2(column, first, rows, count);
        }
        column = columns[3];
        if (column is not null)
        {
            // The index is the only link between a column and its writer: whatever sits in
            // columns[3] goes to Write3. Swapping two entries hands each column to the other's
            // writer. Inserting a slot in the middle would shift every later pairing, so the
            // index-equals-writer-number rule has to hold for all 730 slots.
            Write3(column, first, rows, count);
        }
        column = columns[4];
        if (column is not null)
        {
            // There is no de-duplication. If the same CareerColumn instance sits in slots 4 and 9,
            // it is passed to Write4 now and to Write9 later, once per slot that holds it.
            Write4(column, first, rows, count);
        }
        column = columns[5];
        if (column is not null)
        {
            Write5(column, first, rows, count);
        }
        column = columns[6];
        if (column is not null)
        {
            Write6(column, first, rows, count);
        }
        column = columns[7];
        if (column is not null)
        {
            Write7(column, first, rows, count);
        }
        column = columns[8];
        if (column is not null)
        {
            Write8(column, first, rows, count);
        }
        column = columns[9];
        if (column is not null)
        {
            Write9(column, first, rows, count);
        }
        // Each slot is read just before its test, not all up front. If a running writer stores
        // into columns at a higher index, this call sees the new value when it reaches that slot.
        // A store at a lower index has no effect until the next call.
        column = columns[10];
        if (column is not null)
        {
            Write10(column, first, rows, count);
        }
        column = columns[11];
        if (column is not null)
        {
            Write11(column, first, rows, count);
        }
        column = columns[12];
        if (column is not null)
        {
            Write12(column, first, rows, count);
        }
        column = columns[13];
        if (column is not null)
        {
            Write13(column, first, rows, count);
        }
        column = columns[14];
        if (column is not null)
        {
            Write14(column, first, rows, count);
        }
        column = columns[15];
        if (column is not null)
        {
            Write15(column, first, rows, count);
        }
        column = columns[16];
        if (column is not null)
        {
            Write16(column, first, rows, count);
        }
        // The fixed cost of a call is 730 array reads and 730 null tests, whatever count is. Only
        // the number of writer calls grows with the number of filled slots: with 20 filled slots,
        // 20 writers run and 710 slots are skipped.
        column = columns[17];
        if (column is not null)
        {
            Write17(column, first, rows, count);
        }
        column = columns[18];
        if (column is not null)
        {
            Write18(column, first, rows, count);
        }
        column = columns[19];
        if (column is not null)
        {
            Write19(column, first, rows, count);
        }
        column = columns[20];
        if (column is not null)
        {
            Write20(column, first, rows, count);
        }
        column = columns[21];
        if (column is not null)
        {
            Write21(column, first, rows, count);
        }
        column = columns[22];
        if (column is not null)
        {
            Write22(column, first, rows, count);
        }
        column = columns[23];
        if (column is not null)
        {
            Write23(column, first, rows, count);
        }
        column = columns[24];
        if (column is not null)
        {
            Write24(column, first, rows, count);
        }
        column = columns[25];
        if (column is not null)
        {
            Write25(column, first, rows, count);
        }
        column = columns[26];
        if (column is not null)
        {
            Write26(column, first, rows, count);
        }
        column = columns[27];
        if (column is not null)
        {
            Write27(column, first, rows, count);
        }
        column = columns[28];
        if (column is not null)
        {
            Write28(column, first, rows, count);
        }
        column = columns[29];
        if (column is not null)
        {
            Write29(column, first, rows, count);
        }
        // AppendBatch reads no static or instance fields, so two calls with different column
        // arrays share nothing through this method. Anything shared between calls is whatever the
        // column objects and the rows array themselves hold.
        column = columns[30];
        if (column is not null)
        {
            Write30(column, first, rows, count);
        }
        column = columns[31];
        if (column is not null)
        {
            Write31(column, first, rows, count);
        }
        column = columns[32];
        if (column is not null)
        {
            Write32(column, first, rows, count);
        }
        column = columns[33];
        if (column is not null)
        {
            Write33(column, first, rows, count);
        }
        column = columns[34];
        if (column is not null)
        {
            Write34(column, first, rows, count);
        }
        column = columns[35];
        if (column is not null)
        {
            Write35(column, first, rows, count);
        }
        column = columns[36];
        if (column is not null)
        {
            Write36(column, first, rows, count);
        }
        column = columns[37];
        if (column is not null)
        {
            Write37(column, first, rows, count);
        }
        column = columns[38];
        if (column is not null)
        {
            Write38(column, first, rows, count);
        }
        column = columns[39];
        if (column is not null)
        {
            Write39(column, first, rows, count);
        }
        column = columns[40];
        if (column is not null)
        {
            Write40(column, first, rows, count);
        }
        column = columns[41];
        if (column is not null)
        {
            Write41(column, first, rows, count);
        }
        column = columns[42];
        if (column is not null)
        {
            Write42(column, first, rows, count);
        }
        column = columns[43];
        if (column is not null)
        {
            Write43(column, first, rows, count);
        }
        column = columns[44];
        if (column is not null)
        {
            Write44(column, first, rows, count);
        }
        column = columns[45];
        if (column is not null)
        {
            Write45(column, first, rows, count);
        }
        column = columns[46];
        if (column is not null)
        {
            Write46(column, first, rows, count);
        }
        column = columns[47];
        if (column is not null)
        {
            Write47(column, first, rows, count);
        }
        column = columns[48];
        if (column is not null)
        {
            Write48(column, first, rows, count);
        }
        column = columns[49];
        if (column is not null)
        {
            Write49(column, first, rows, count);
        }
        // A null rows array, a negative first or a negative count is not rejected here. Each is
        // forwarded as is to every writer that runs, so AppendBatch adds no range rule of its own.
        column = columns[50];
        if (column is not null)
        {
            Write50(column, first, rows, count);
        }
        column = columns[51];
        if (column is not null)
        {
            Write51(column, first, rows, count);
        }
        column = columns[52];
        if (column is not null)
        {
            Write52(column, first, rows, count);
        }
        column = columns[53];
        if (column is not null)
        {
            Write53(column, first, rows, count);
        }
        column = columns[54];
        if (column is not null)
        {
            Write54(column, first, rows, count);
        }
        column = columns[55];
        if (column is not null)
        {
            Write55(column, first, rows, count);
        }
        column = columns[56];
        if (column is not null)
        {
            Write56(column, first, rows, count);
        }
        column = columns[57];
        if (column is not null)
        {
            Write57(column, first, rows, count);
        }
        column = columns[58];
        if (column is not null)
        {
            Write58(column, first, rows, count);
        }
        column = columns[59];
        if (column is not null)
        {
            Write59(column, first, rows, count);
        }
        column = columns[60];
        if (column is not null)
        {
            Write60(column, first, rows, count);
        }
        column = columns[61];
        if (column is not null)
        {
            Write61(column, first, rows, count);
        }
        column = columns[62];
        if (column is not null)
        {
            Write62(column, first, rows, count);
        }
        column = columns[63];
        if (column is not null)
        {
            Write63(column, first, rows, count);
        }
        column = columns[64];
        if (column is not null)
        {
            Write64(column, first, rows, count);
        }
        column = columns[65];
        if (column is not null)
        {
            Write65(column, first, rows, count);
        }
        column = columns[66];
        if (column is not null)
        {
            Write66(column, first, rows, count);
        }
        column = columns[67];
        if (column is not null)
        {
            Write67(column, first, rows, count);
        }
        column = columns[68];
        if (column is not null)
        {
            Write68(column, first, rows, count);
        }
        column = columns[69];
        if (column is not null)
        {
            Write69(column, first, rows, count);
        }
        column = columns[70];
        if (column is not null)
        {
            Write70(column, first, rows, count);
        }
        column = columns[71];
        if (column is not null)
        {
            Write71(column, first, rows, count);
        }
        column = columns[72];
        if (column is not null)
        {
            Write72(column, first, rows, count);
        }
        column = columns[73];
        if (column is not null)
        {
            Write73(column, first, rows, count);
        }
        column = columns[74];
        if (column is not null)
        {
            Write74(column, first, rows, count);
        }
        column = columns[75];
        if (column is not null)
        {
            Write75(column, first, rows, count);
        }
        column = columns[76];
        if (column is not null)
        {
            Write76(column, first, rows, count);
        }
        column = columns[77];
        if (column is not null)
        {
            Write77(column, first, rows, count);
        }
        column = columns[78];
        if (column is not null)
        {
            Write78(column, first, rows, count);
        }
        column = columns[79];
        if (column is not null)
        {
            Write79(column, first, rows, count);
        }
        column = columns[80];
        if (column is not null)
        {
            Write80(column, first, rows, count);
        }
        column = columns[81];
        if (column is not null)
        {
            Write81(column, first, rows, count);
        }
        column = columns[82];
        if (column is not null)
        {
            Write82(column, first, rows, count);
        }
        column = columns[83];
        if (column is not null)
        {
            Write83(column, first, rows, count);
        }
        column = columns[84];
        if (column is not null)
        {
            Write84(column, first, rows, count);
        }
        column = columns[85];
        if (column is not null)
        {
            Write85(column, first, rows, count);
        }
        column = columns[86];
        if (column is not null)
        {
            Write86(column, first, rows, count);
        }
        column = columns[87];
        if (column is not null)
        {
            Write87(column, first, rows, count);
        }
        column = columns[88];
        if (column is not null)
        {
            Write88(column, first, rows, count);
        }
        column = columns[89];
        if (column is not null)
        {
            Write89(column, first, rows, count);
        }
        column = columns[90];
        if (column is not null)
        {
            Write90(column, first, rows, count);
        }
        column = columns[91];
        if (column is not null)
        {
            Write91(column, first, rows, count);
        }
        column = columns[92];
        if (column is not null)
        {
            Write92(column, first, rows, count);
        }
        column = columns[93];
        if (column is not null)
        {
            Write93(column, first, rows, count);
        }
        column = columns[94];
        if (column is not null)
        {
            Write94(column, first, rows, count);
        }
        column = columns[95];
        if (column is not null)
        {
            Write95(column, first, rows, count);
        }
        column = columns[96];
        if (column is not null)
        {
            Write96(column, first, rows, count);
        }
        column = columns[97];
        if (column is not null)
        {
            Write97(column, first, rows, count);
        }
        column = columns[98];
        if (column is not null)
        {
            Write98(column, first, rows, count);
        }
        column = columns[99];
        if (column is not null)
        {
            Write99(column, first, rows, count);
        }
        // Bounds are only hit when reached. With an array of exactly 100 entries, slots 0 to 99
        // are handled normally, then this read of index 100 throws IndexOutOfRangeException. At
        // that point the present columns among the first hundred have already been given the
        // batch.
        column = columns[100];
        if (column is not null)
        {
            Write100(column, first, rows, count);
        }
        column = columns[101];
        if (column is not null)
        {
            Write101(column, first, rows, count);
        }
        column = columns[102];
        if (column is not null)
        {
            Write102(column, first, rows, count);
        }
        column = columns[103];
        if (column is not null)
        {
            Write103(column, first, rows, count);
        }
        column = columns[104];
        if (column is not null)
        {
            Write104(column, first, rows, count);
        }
        column = columns[105];
        if (column is not null)
        {
            Write105(column, first, rows, count);
        }
        column = columns[106];
        if (column is not null)
        {
            Write106(column, first, rows, count);
        }
        column = columns[107];
        if (column is not null)
        {
            Write107(column, first, rows, count);
        }
        column = columns[108];
        if (column is not null)
        {
            Write108(column, first, rows, count);
        }
        column = columns[109];
        if (column is not null)
        {
            Write109(column, first, rows, count);
        }
        column = columns[110];
        if (column is not null)
        {
            Write110(column, first, rows, count);
        }
        column = columns[111];
        if (column is not null)
        {
            Write111(column, first, rows, count);
        }
        column = columns[112];
        if (column is not null)
        {
            Write112(column, first, rows, count);
        }
        column = columns[113];
        if (column is not null)
        {
            Write113(column, first, rows, count);
        }
        column = columns[114];
        if (column is not null)
        {
            Write114(column, first, rows, count);
        }
        column = columns[115];
        if (column is not null)
        {
            Write115(column, first, rows, count);
        }
        column = columns[116];
        if (column is not null)
        {
            Write116(column, first, rows, count);
        }
        column = columns[117];
        if (column is not null)
        {
            Write117(column, first, rows, count);
        }
        column = columns[118];
        if (column is not null)
        {
            Write118(column, first, rows, count);
        }
        column = columns[119];
        if (column is not null)
        {
            Write119(column, first, rows, count);
        }
        column = columns[120];
        if (column is not null)
        {
            Write120(column, first, rows, count);
        }
        column = columns[121];
        if (column is not null)
        {
            Write121(column, first, rows, count);
        }
        column = columns[122];
        if (column is not null)
        {
            Write122(column, first, rows, count);
        }
        column = columns[123];
        if (column is not null)
        {
            Write123(column, first, rows, count);
        }
        column = columns[124];
        if (column is not null)
        {
            Write124(column, first, rows, count);
        }
        column = columns[125];
        if (column is not null)
        {
            Write125(column, first, rows, count);
        }
        column = columns[126];
        if (column is not null)
        {
            Write126(column, first, rows, count);
        }
        column = columns[127];
        if (column is not null)
        {
            Write127(column, first, rows, count);
        }
        column = columns[128];
        if (column is not null)
        {
            Write128(column, first, rows, count);
        }
        column = columns[129];
        if (column is not null)
        {
            Write129(column, first, rows, count);
        }
        column = columns[130];
        if (column is not null)
        {
            Write130(column, first, rows, count);
        }
        column = columns[131];
        if (column is not null)
        {
            Write131(column, first, rows, count);
        }
        column = columns[132];
        if (column is not null)
        {
            Write132(column, first, rows, count);
        }
        column = columns[133];
        if (column is not null)
        {
            Write133(column, first, rows, count);
        }
        column = columns[134];
        if (column is not null)
        {
            Write134(column, first, rows, count);
        }
        column = columns[135];
        if (column is not null)
        {
            Write135(column, first, rows, count);
        }
        column = columns[136];
        if (column is not null)
        {
            Write136(column, first, rows, count);
        }
        column = columns[137];
        if (column is not null)
        {
            Write137(column, first, rows, count);
        }
        column = columns[138];
        if (column is not null)
        {
            Write138(column, first, rows, count);
        }
        column = columns[139];
        if (column is not null)
        {
            Write139(column, first, rows, count);
        }
        column = columns[140];
        if (column is not null)
        {
            Write140(column, first, rows, count);
        }
        column = columns[141];
        if (column is not null)
        {
            Write141(column, first, rows, count);
        }
        column = columns[142];
        if (column is not null)
        {
            Write142(column, first, rows, count);
        }
        column = columns[143];
        if (column is not null)
        {
            Write143(column, first, rows, count);
        }
        column = columns[144];
        if (column is not null)
        {
            Write144(column, first, rows, count);
        }
        column = columns[145];
        if (column is not null)
        {
            Write145(column, first, rows, count);
        }
        column = columns[146];
        if (column is not null)
        {
            Write146(column, first, rows, count);
        }
        column = columns[147];
        if (column is not null)
        {
            Write147(column, first, rows, count);
        }
        column = columns[148];
        if (column is not null)
        {
            Write148(column, first, rows, count);
        }
        column = columns[149];
        if (column is not null)
        {
            Write149(column, first, rows, count);
        }
        column = columns[150];
        if (column is not null)
        {
            Write150(column, first, rows, count);
        }
        column = columns[151];
        if (column is not null)
        {
            Write151(column, first, rows, count);
        }
        column = columns[152];
        if (column is not null)
        {
            Write152(column, first, rows, count);
        }
        column = columns[153];
        if (column is not null)
        {
            Write153(column, first, rows, count);
        }
        column = columns[154];
        if (column is not null)
        {
            Write154(column, first, rows, count);
        }
        column = columns[155];
        if (column is not null)
        {
            Write155(column, first, rows, count);
        }
        column = columns[156];
        if (column is not null)
        {
            Write156(column, first, rows, count);
        }
        column = columns[157];
        if (column is not null)
        {
            Write157(column, first, rows, count);
        }
        column = columns[158];
        if (column is not null)
        {
            Write158(column, first, rows, count);
        }
        column = columns[159];
        if (column is not null)
        {
            Write159(column, first, rows, count);
        }
        column = columns[160];
        if (column is not null)
        {
            Write160(column, first, rows, count);
        }
        column = columns[161];
        if (column is not null)
        {
            Write161(column, first, rows, count);
        }
        column = columns[162];
        if (column is not null)
        {
            Write162(column, first, rows, count);
        }
        column = columns[163];
        if (column is not null)
        {
            Write163(column, first, rows, count);
        }
        column = columns[164];
        if (column is not null)
        {
            Write164(column, first, rows, count);
        }
        column = columns[165];
        if (column is not null)
        {
            Write165(column, first, rows, count);
        }
        column = columns[166];
        if (column is not null)
        {
            Write166(column, first, rows, count);
        }
        column = columns[167];
        if (column is not null)
        {
            Write167(column, first, rows, count);
        }
        column = columns[168];
        if (column is not null)
        {
            Write168(column, first, rows, count);
        }
        column = columns[169];
        if (column is not null)
        {
            Write169(column, first, rows, count);
        }
        column = columns[170];
        if (column is not null)
        {
            Write170(column, first, rows, count);
        }
        column = columns[171];
        if (column is not null)
        {
            Write171(column, first, rows, count);
        }
        column = columns[172];
        if (column is not null)
        {
            Write172(column, first, rows, count);
        }
        column = columns[173];
        if (column is not null)
        {
            Write173(column, first, rows, count);
        }
        column = columns[174];
        if (column is not null)
        {
            Write174(column, first, rows, count);
        }
        column = columns[175];
        if (column is not null)
        {
            Write175(column, first, rows, count);
        }
        column = columns[176];
        if (column is not null)
        {
            Write176(column, first, rows, count);
        }
        column = columns[177];
        if (column is not null)
        {
            Write177(column, first, rows, count);
        }
        column = columns[178];
        if (column is not null)
        {
            Write178(column, first, rows, count);
        }
        column = columns[179];
        if (column is not null)
        {
            Write179(column, first, rows, count);
        }
        column = columns[180];
        if (column is not null)
        {
            Write180(column, first, rows, count);
        }
        column = columns[181];
        if (column is not null)
        {
            Write181(column, first, rows, count);
        }
        column = columns[182];
        if (column is not null)
        {
            Write182(column, first, rows, count);
        }
        column = columns[183];
        if (column is not null)
        {
            Write183(column, first, rows, count);
        }
        column = columns[184];
        if (column is not null)
        {
            Write184(column, first, rows, count);
        }
        column = columns[185];
        if (column is not null)
        {
            Write185(column, first, rows, count);
        }
        column = columns[186];
        if (column is not null)
        {
            Write186(column, first, rows, count);
        }
        column = columns[187];
        if (column is not null)
        {
            Write187(column, first, rows, count);
        }
        column = columns[188];
        if (column is not null)
        {
            Write188(column, first, rows, count);
        }
        column = columns[189];
        if (column is not null)
        {
            Write189(column, first, rows, count);
        }
        column = columns[190];
        if (column is not null)
        {
            Write190(column, first, rows, count);
        }
        column = columns[191];
        if (column is not null)
        {
            Write191(column, first, rows, count);
        }
        column = columns[192];
        if (column is not null)
        {
            Write192(column, first, rows, count);
        }
        column = columns[193];
        if (column is not null)
        {
            Write193(column, first, rows, count);
        }
        column = columns[194];
        if (column is not null)
        {
            Write194(column, first, rows, count);
        }
        column = columns[195];
        if (column is not null)
        {
            Write195(column, first, rows, count);
        }
        column = columns[196];
        if (column is not null)
        {
            Write196(column, first, rows, count);
        }
        column = columns[197];
        if (column is not null)
        {
            Write197(column, first, rows, count);
        }
        column = columns[198];
        if (column is not null)
        {
            Write198(column, first, rows, count);
        }
        column = columns[199];
        if (column is not null)
        {
            Write199(column, first, rows, count);
        }
        // No lock is taken around the array. If another thread fills or clears slots during a
        // call, each slot is judged by whatever it holds at the moment it is read. A slot cleared
        // just before its read is skipped, and one filled just before its read is written.
        column = columns[200];
        if (column is not null)
        {
            Write200(column, first, rows, count);
        }
        column = columns[201];
        if (column is not null)
        {
            Write201(column, first, rows, count);
        }
        column = columns[202];
        if (column is not null)
        {
            Write202(column, first, rows, count);
        }
        column = columns[203];
        if (column is not null)
        {
            Write203(column, first, rows, count);
        }
        column = columns[204];
        if (column is not null)
        {
            Write204(column, first, rows, count);
        }
        column = columns[205];
        if (column is not null)
        {
            Write205(column, first, rows, count);
        }
        column = columns[206];
        if (column is not null)
        {
            Write206(column, first, rows, count);
        }
        column = columns[207];
        if (column is not null)
        {
            Write207(column, first, rows, count);
        }
        column = columns[208];
        if (column is not null)
        {
            Write208(column, first, rows, count);
        }
        column = columns[209];
        if (column is not null)
        {
            Write209(column, first, rows, count);
        }
        column = columns[210];
        if (column is not null)
        {
            Write210(column, first, rows, count);
        }
        column = columns[211];
        if (column is not null)
        {
            Write211(column, first, rows, count);
        }
        column = columns[212];
        if (column is not null)
        {
            Write212(column, first, rows, count);
        }
        column = columns[213];
        if (column is not null)
        {
            Write213(column, first, rows, count);
        }
        column = columns[214];
        if (column is not null)
        {
            Write214(column, first, rows, count);
        }
        column = columns[215];
        if (column is not null)
        {
            Write215(column, first, rows, count);
        }
        column = columns[216];
        if (column is not null)
        {
            Write216(column, first, rows, count);
        }
        column = columns[217];
        if (column is not null)
        {
            Write217(column, first, rows, count);
        }
        column = columns[218];
        if (column is not null)
        {
            Write218(column, first, rows, count);
        }
        column = columns[219];
        if (column is not null)
        {
            Write219(column, first, rows, count);
        }
        column = columns[220];
        if (column is not null)
        {
            Write220(column, first, rows, count);
        }
        column = columns[221];
        if (column is not null)
        {
            Write221(column, first, rows, count);
        }
        column = columns[222];
        if (column is not null)
        {
            Write222(column, first, rows, count);
        }
        column = columns[223];
        if (column is not null)
        {
            Write223(column, first, rows, count);
        }
        column = columns[224];
        if (column is not null)
        {
            Write224(column, first, rows, count);
        }
        column = columns[225];
        if (column is not null)
        {
            Write225(column, first, rows, count);
        }
        column = columns[226];
        if (column is not null)
        {
            Write226(column, first, rows, count);
        }
        column = columns[227];
        if (column is not null)
        {
            Write227(column, first, rows, count);
        }
        column = columns[228];
        if (column is not null)
        {
            Write228(column, first, rows, count);
        }
        column = columns[229];
        if (column is not null)
        {
            Write229(column, first, rows, count);
        }
        column = columns[230];
        if (column is not null)
        {
            Write230(column, first, rows, count);
        }
        column = columns[231];
        if (column is not null)
        {
            Write231(column, first, rows, count);
        }
        column = columns[232];
        if (column is not null)
        {
            Write232(column, first, rows, count);
        }
        column = columns[233];
        if (column is not null)
        {
            Write233(column, first, rows, count);
        }
        column = columns[234];
        if (column is not null)
        {
            Write234(column, first, rows, count);
        }
        column = columns[235];
        if (column is not null)
        {
            Write235(column, first, rows, count);
        }
        column = columns[236];
        if (column is not null)
        {
            Write236(column, first, rows, count);
        }
        column = columns[237];
        if (column is not null)
        {
            Write237(column, first, rows, count);
        }
        column = columns[238];
        if (column is not null)
        {
            Write238(column, first, rows, count);
        }
        column = columns[239];
        if (column is not null)
        {
            Write239(column, first, rows, count);
        }
        column = columns[240];
        if (column is not null)
        {
            Write240(column, first, rows, count);
        }
        column = columns[241];
        if (column is not null)
        {
            Write241(column, first, rows, count);
        }
        column = columns[242];
        if (column is not null)
        {
            Write242(column, first, rows, count);
        }
        column = columns[243];
        if (column is not null)
        {
            Write243(column, first, rows, count);
        }
        column = columns[244];
        if (column is not null)
        {
            Write244(column, first, rows, count);
        }
        column = columns[245];
        if (column is not null)
        {
            Write245(column, first, rows, count);
        }
        column = columns[246];
        if (column is not null)
        {
            Write246(column, first, rows, count);
        }
        column = columns[247];
        if (column is not null)
        {
            Write247(column, first, rows, count);
        }
        column = columns[248];
        if (column is not null)
        {
            Write248(column, first, rows, count);
        }
        column = columns[249];
        if (column is not null)
        {
            Write249(column, first, rows, count);
        }
        // Every writer receives the same rows array object, not a copy of it. A writer that stores
        // into rows therefore changes what every later writer in this call sees, while earlier
        // writers have already finished with it.
        column = columns[250];
        if (column is not null)
        {
            Write250(column, first, rows, count);
        }
        column = columns[251];
        if (column is not null)
        {
            Write251(column, first, rows, count);
        }
        column = columns[252];
        if (column is not null)
        {
            Write252(column, first, rows, count);
        }
        column = columns[253];
        if (column is not null)
        {
            Write253(column, first, rows, count);
        }
        column = columns[254];
        if (column is not null)
        {
            Write254(column, first, rows, count);
        }
        column = columns[255];
        if (column is not null)
        {
            Write255(column, first, rows, count);
        }
        column = columns[256];
        if (column is not null)
        {
            Write256(column, first, rows, count);
        }
        column = columns[257];
        if (column is not null)
        {
            Write257(column, first, rows, count);
        }
        column = columns[258];
        if (column is not null)
        {
            Write258(column, first, rows, count);
        }
        column = columns[259];
        if (column is not null)
        {
            Write259(column, first, rows, count);
        }
        column = columns[260];
        if (column is not null)
        {
            Write260(column, first, rows, count);
        }
        column = columns[261];
        if (column is not null)
        {
            Write261(column, first, rows, count);
        }
        column = columns[262];
        if (column is not null)
        {
            Write262(column, first, rows, count);
        }
        column = columns[263];
        if (column is not null)
        {
            Write263(column, first, rows, count);
        }
        column = columns[264];
        if (column is not null)
        {
            Write264(column, first, rows, count);
        }
        column = columns[265];
        if (column is not null)
        {
            Write265(column, first, rows, count);
        }
        column = columns[266];
        if (column is not null)
        {
            Write266(column, first, rows, count);
        }
        column = columns[267];
        if (column is not null)
        {
            Write267(column, first, rows, count);
        }
        column = columns[268];
        if (column is not null)
        {
            Write268(column, first, rows, count);
        }
        column = columns[269];
        if (column is not null)
        {
            Write269(column, first, rows, count);
        }
        column = columns[270];
        if (column is not null)
        {
            Write270(column, first, rows, count);
        }
        column = columns[271];
        if (column is not null)
        {
            Write271(column, first, rows, count);
        }
        column = columns[272];
        if (column is not null)
        {
            Write272(column, first, rows, count);
        }
        column = columns[273];
        if (column is not null)
        {
            Write273(column, first, rows, count);
        }
        column = columns[274];
        if (column is not null)
        {
            Write274(column, first, rows, count);
        }
        column = columns[275];
        if (column is not null)
        {
            Write275(column, first, rows, count);
        }
        column = columns[276];
        if (column is not null)
        {
            Write276(column, first, rows, count);
        }
        column = columns[277];
        if (column is not null)
        {
            Write277(column, first, rows, count);
        }
        column = columns[278];
        if (column is not null)
        {
            Write278(column, first, rows, count);
        }
        column = columns[279];
        if (column is not null)
        {
            Write279(column, first, rows, count);
        }
        column = columns[280];
        if (column is not null)
        {
            Write280(column, first, rows, count);
        }
        column = columns[281];
        if (column is not null)
        {
            Write281(column, first, rows, count);
        }
        column = columns[282];
        if (column is not null)
        {
            Write282(column, first, rows, count);
        }
        column = columns[283];
        if (column is not null)
        {
            Write283(column, first, rows, count);
        }
        column = columns[284];
        if (column is not null)
        {
            Write284(column, first, rows, count);
        }
        column = columns[285];
        if (column is not null)
        {
            Write285(column, first, rows, count);
        }
        column = columns[286];
        if (column is not null)
        {
            Write286(column, first, rows, count);
        }
        column = columns[287];
        if (column is not null)
        {
            Write287(column, first, rows, count);
        }
        column = columns[288];
        if (column is not null)
        {
            Write288(column, first, rows, count);
        }
        column = columns[289];
        if (column is not null)
        {
            Write289(column, first, rows, count);
        }
        column = columns[290];
        if (column is not null)
        {
            Write290(column, first, rows, count);
        }
        column = columns[291];
        if (column is not null)
        {
            Write291(column, first, rows, count);
        }
        column = columns[292];
        if (column is not null)
        {
            Write292(column, first, rows, count);
        }
        column = columns[293];
        if (column is not null)
        {
            Write293(column, first, rows, count);
        }
        column = columns[294];
        if (column is not null)
        {
            Write294(column, first, rows, count);
        }
        column = columns[295];
        if (column is not null)
        {
            Write295(column, first, rows, count);
        }
        column = columns[296];
        if (column is not null)
        {
            Write296(column, first, rows, count);
        }
        column = columns[297];
        if (column is not null)
        {
            Write297(column, first, rows, count);
        }
        column = columns[298];
        if (column is not null)
        {
            Write298(column, first, rows, count);
        }
        column = columns[299];
        if (column is not null)
        {
            Write299(column, first, rows, count);
        }
        // AppendBatch keeps no record of earlier calls. Calling it twice with the same arguments
        // invokes every present column's writer twice, and nothing here stops or detects the
        // repeat.
        column = columns[300];
        if (column is not null)
        {
            Write300(column, first, rows, count);
        }
        column = columns[301];
        if (column is not null)
        {
            Write301(column, first, rows, count);
        }
        column = columns[302];
        if (column is not null)
        {
            Write302(column, first, rows, count);
        }
        column = columns[303];
        if (column is not null)
        {
            Write303(column, first, rows, count);
        }
        column = columns[304];
        if (column is not null)
        {
            Write304(column, first, rows, count);
        }
        column = columns[305];
        if (column is not null)
        {
            Write305(column, first, rows, count);
        }
        column = columns[306];
        if (column is not null)
        {
            Write306(column, first, rows, count);
        }
        column = columns[307];
        if (column is not null)
        {
            Write307(column, first, rows, count);
        }
        column = columns[308];
        if (column is not null)
        {
            Write308(column, first, rows, count);
        }
        column = columns[309];
        if (column is not null)
        {
            Write309(column, first, rows, count);
        }
        column = columns[310];
        if (column is not null)
        {
            Write310(column, first, rows, count);
        }
        column = columns[311];
        if (column is not null)
        {
            Write311(column, first, rows, count);
        }
        column = columns[312];
        if (column is not null)
        {
            Write312(column, first, rows, count);
        }
        column = columns[313];
        if (column is not null)
        {
            Write313(column, first, rows, count);
        }
        column = columns[314];
        if (column is not null)
        {
            Write314(column, first, rows, count);
        }
        column = columns[315];
        if (column is not null)
        {
            Write315(column, first, rows, count);
        }
        column = columns[316];
        if (column is not null)
        {
            Write316(column, first, rows, count);
        }
        column = columns[317];
        if (column is not null)
        {
            Write317(column, first, rows, count);
        }
        column = columns[318];
        if (column is not null)
        {
            Write318(column, first, rows, count);
        }
        column = columns[319];
        if (column is not null)
        {
            Write319(column, first, rows, count);
        }
        column = columns[320];
        if (column is not null)
        {
            Write320(column, first, rows, count);
        }
        column = columns[321];
        if (column is not null)
        {
            Write321(column, first, rows, count);
        }
        column = columns[322];
        if (column is not null)
        {
            Write322(column, first, rows, count);
        }
        column = columns[323];
        if (column is not null)
        {
            Write323(column, first, rows, count);
        }
        column = columns[324];
        if (column is not null)
        {
            Write324(column, first, rows, count);
        }
        column = columns[325];
        if (column is not null)
        {
            Write325(column, first, rows, count);
        }
        column = columns[326];
        if (column is not null)
        {
            Write326(column, first, rows, count);
        }
        column = columns[327];
        if (column is not null)
        {
            Write327(column, first, rows, count);
        }
        column = columns[328];
        if (column is not null)
        {
            Write328(column, first, rows, count);
        }
        column = columns[329];
        if (column is not null)
        {
            Write329(column, first, rows, count);
        }
        column = columns[330];
        if (column is not null)
        {
            Write330(column, first, rows, count);
        }
        column = columns[331];
        if (column is not null)
        {
            Write331(column, first, rows, count);
        }
        column = columns[332];
        if (column is not null)
        {
            Write332(column, first, rows, count);
        }
        column = columns[333];
        if (column is not null)
        {
            Write333(column, first, rows, count);
        }
        column = columns[334];
        if (column is not null)
        {
            Write334(column, first, rows, count);
        }
        column = columns[335];
        if (column is not null)
        {
            Write335(column, first, rows, count);
        }
        column = columns[336];
        if (column is not null)
        {
            Write336(column, first, rows, count);
        }
        column = columns[337];
        if (column is not null)
        {
            Write337(column, first, rows, count);
        }
        column = columns[338];
        if (column is not null)
        {
            Write338(column, first, rows, count);
        }
        column = columns[339];
        if (column is not null)
        {
            Write339(column, first, rows, count);
        }
        column = columns[340];
        if (column is not null)
        {
            Write340(column, first, rows, count);
        }
        column = columns[341];
        if (column is not null)
        {
            Write341(column, first, rows, count);
        }
        column = columns[342];
        if (column is not null)
        {
            Write342(column, first, rows, count);
        }
        column = columns[343];
        if (column is not null)
        {
            Write343(column, first, rows, count);
        }
        column = columns[344];
        if (column is not null)
        {
            Write344(column, first, rows, count);
        }
        column = columns[345];
        if (column is not null)
        {
            Write345(column, first, rows, count);
        }
        column = columns[346];
        if (column is not null)
        {
            Write346(column, first, rows, count);
        }
        column = columns[347];
        if (column is not null)
        {
            Write347(column, first, rows, count);
        }
        column = columns[348];
        if (column is not null)
        {
            Write348(column, first, rows, count);
        }
        column = columns[349];
        if (column is not null)
        {
            Write349(column, first, rows, count);
        }
        column = columns[350];
        if (column is not null)
        {
            Write350(column, first, rows, count);
        }
        column = columns[351];
        if (column is not null)
        {
            Write351(column, first, rows, count);
        }
        column = columns[352];
        if (column is not null)
        {
            Write352(column, first, rows, count);
        }
        column = columns[353];
        if (column is not null)
        {
            Write353(column, first, rows, count);
        }
        column = columns[354];
        if (column is not null)
        {
            Write354(column, first, rows, count);
        }
        column = columns[355];
        if (column is not null)
        {
            Write355(column, first, rows, count);
        }
        column = columns[356];
        if (column is not null)
        {
            Write356(column, first, rows, count);
        }
        column = columns[357];
        if (column is not null)
        {
            Write357(column, first, rows, count);
        }
        column = columns[358];
        if (column is not null)
        {
            Write358(column, first, rows, count);
        }
        column = columns[359];
        if (column is not null)
        {
            Write359(column, first, rows, count);
        }
        column = columns[360];
        if (column is not null)
        {
            Write360(column, first, rows, count);
        }
        column = columns[361];
        if (column is not null)
        {
            Write361(column, first, rows, count);
        }
        column = columns[362];
        if (column is not null)
        {
            Write362(column, first, rows, count);
        }
        column = columns[363];
        if (column is not null)
        {
            Write363(column, first, rows, count);
        }
        column = columns[364];
        if (column is not null)
        {
            Write364(column, first, rows, count);
        }
        // Slot 365 is the middle of the walk: 365 slots come before it and 364 follow it. Filled
        // slots near the end of the array are handled only after every lower slot has been tested.
        column = columns[365];
        if (column is not null)
        {
            Write365(column, first, rows, count);
        }
        column = columns[366];
        if (column is not null)
        {
            Write366(column, first, rows, count);
        }
        column = columns[367];
        if (column is not null)
        {
            Write367(column, first, rows, count);
        }
        column = columns[368];
        if (column is not null)
        {
            Write368(column, first, rows, count);
        }
        column = columns[369];
        if (column is not null)
        {
            Write369(column, first, rows, count);
        }
        column = columns[370];
        if (column is not null)
        {
            Write370(column, first, rows, count);
        }
        column = columns[371];
        if (column is not null)
        {
            Write371(column, first, rows, count);
        }
        column = columns[372];
        if (column is not null)
        {
            Write372(column, first, rows, count);
        }
        column = columns[373];
        if (column is not null)
        {
            Write373(column, first, rows, count);
        }
        column = columns[374];
        if (column is not null)
        {
            Write374(column, first, rows, count);
        }
        column = columns[375];
        if (column is not null)
        {
            Write375(column, first, rows, count);
        }
        column = columns[376];
        if (column is not null)
        {
            Write376(column, first, rows, count);
        }
        column = columns[377];
        if (column is not null)
        {
            Write377(column, first, rows, count);
        }
        column = columns[378];
        if (column is not null)
        {
            Write378(column, first, rows, count);
        }
        column = columns[379];
        if (column is not null)
        {
            Write379(column, first, rows, count);
        }
        column = columns[380];
        if (column is not null)
        {
            Write380(column, first, rows, count);
        }
        column = columns[381];
        if (column is not null)
        {
            Write381(column, first, rows, count);
        }
        column = columns[382];
        if (column is not null)
        {
            Write382(column, first, rows, count);
        }
        column = columns[383];
        if (column is not null)
        {
            Write383(column, first, rows, count);
        }
        column = columns[384];
        if (column is not null)
        {
            Write384(column, first, rows, count);
        }
        column = columns[385];
        if (column is not null)
        {
            Write385(column, first, rows, count);
        }
        column = columns[386];
        if (column is not null)
        {
            Write386(column, first, rows, count);
        }
        column = columns[387];
        if (column is not null)
        {
            Write387(column, first, rows, count);
        }
        column = columns[388];
        if (column is not null)
        {
            Write388(column, first, rows, count);
        }
        column = columns[389];
        if (column is not null)
        {
            Write389(column, first, rows, count);
        }
        column = columns[390];
        if (column is not null)
        {
            Write390(column, first, rows, count);
        }
        column = columns[391];
        if (column is not null)
        {
            Write391(column, first, rows, count);
        }
        column = columns[392];
        if (column is not null)
        {
            Write392(column, first, rows, count);
        }
        column = columns[393];
        if (column is not null)
        {
            Write393(column, first, rows, count);
        }
        column = columns[394];
        if (column is not null)
        {
            Write394(column, first, rows, count);
        }
        column = columns[395];
        if (column is not null)
        {
            Write395(column, first, rows, count);
        }
        column = columns[396];
        if (column is not null)
        {
            Write396(column, first, rows, count);
        }
        column = columns[397];
        if (column is not null)
        {
            Write397(column, first, rows, count);
        }
        column = columns[398];
        if (column is not null)
        {
            Write398(column, first, rows, count);
        }
        column = columns[399];
        if (column is not null)
        {
            Write399(column, first, rows, count);
        }
        // Worked example of a failing writer: if Write400 throws, slots 0 to 399 have been fully
        // processed. Slots 401 to 729 are never read, and columns[400] itself has been given
        // whatever Write400 finished before throwing.
        column = columns[400];
        if (column is not null)
        {
            Write400(column, first, rows, count);
        }
        column = columns[401];
        if (column is not null)
        {
            Write401(column, first, rows, count);
        }
        column = columns[402];
        if (column is not null)
        {
            Write402(column, first, rows, count);
        }
        column = columns[403];
        if (column is not null)
        {
            Write403(column, first, rows, count);
        }
        column = columns[404];
        if (column is not null)
        {
            Write404(column, first, rows, count);
        }
        column = columns[405];
        if (column is not null)
        {
            Write405(column, first, rows, count);
        }
        column = columns[406];
        if (column is not null)
        {
            Write406(column, first, rows, count);
        }
        column = columns[407];
        if (column is not null)
        {
            Write407(column, first, rows, count);
        }
        column = columns[408];
        if (column is not null)
        {
            Write408(column, first, rows, count);
        }
        column = columns[409];
        if (column is not null)
        {
            Write409(column, first, rows, count);
        }
        column = columns[410];
        if (column is not null)
        {
            Write410(column, first, rows, count);
        }
        column = columns[411];
        if (column is not null)
        {
            Write411(column, first, rows, count);
        }
        column = columns[412];
        if (column is not null)
        {
            Write412(column, first, rows, count);
        }
        column = columns[413];
        if (column is not null)
        {
            Write413(column, first, rows, count);
        }
        column = columns[414];
        if (column is not null)
        {
            Write414(column, first, rows, count);
        }
        column = columns[415];
        if (column is not null)
        {
            Write415(column, first, rows, count);
        }
        column = columns[416];
        if (column is not null)
        {
            Write416(column, first, rows, count);
        }
        column = columns[417];
        if (column is not null)
        {
            Write417(column, first, rows, count);
        }
        column = columns[418];
        if (column is not null)
        {
            Write418(column, first, rows, count);
        }
        column = columns[419];
        if (column is not null)
        {
            Write419(column, first, rows, count);
        }
        column = columns[420];
        if (column is not null)
        {
            Write420(column, first, rows, count);
        }
        column = columns[421];
        if (column is not null)
        {
            Write421(column, first, rows, count);
        }
        column = columns[422];
        if (column is not null)
        {
            Write422(column, first, rows, count);
        }
        column = columns[423];
        if (column is not null)
        {
            Write423(column, first, rows, count);
        }
        column = columns[424];
        if (column is not null)
        {
            Write424(column, first, rows, count);
        }
        column = columns[425];
        if (column is not null)
        {
            Write425(column, first, rows, count);
        }
        column = columns[426];
        if (column is not null)
        {
            Write426(column, first, rows, count);
        }
        column = columns[427];
        if (column is not null)
        {
            Write427(column, first, rows, count);
        }
        column = columns[428];
        if (column is not null)
        {
            Write428(column, first, rows, count);
        }
        column = columns[429];
        if (column is not null)
        {
            Write429(column, first, rows, count);
        }
        column = columns[430];
        if (column is not null)
        {
            Write430(column, first, rows, count);
        }
        column = columns[431];
        if (column is not null)
        {
            Write431(column, first, rows, count);
        }
        column = columns[432];
        if (column is not null)
        {
            Write432(column, first, rows, count);
        }
        column = columns[433];
        if (column is not null)
        {
            Write433(column, first, rows, count);
        }
        column = columns[434];
        if (column is not null)
        {
            Write434(column, first, rows, count);
        }
        column = columns[435];
        if (column is not null)
        {
            Write435(column, first, rows, count);
        }
        column = columns[436];
        if (column is not null)
        {
            Write436(column, first, rows, count);
        }
        column = columns[437];
        if (column is not null)
        {
            Write437(column, first, rows, count);
        }
        column = columns[438];
        if (column is not null)
        {
            Write438(column, first, rows, count);
        }
        column = columns[439];
        if (column is not null)
        {
            Write439(column, first, rows, count);
        }
        column = columns[440];
        if (column is not null)
        {
            Write440(column, first, rows, count);
        }
        column = columns[441];
        if (column is not null)
        {
            Write441(column, first, rows, count);
        }
        column = columns[442];
        if (column is not null)
        {
            Write442(column, first, rows, count);
        }
        column = columns[443];
        if (column is not null)
        {
            Write443(column, first, rows, count);
        }
        column = columns[444];
        if (column is not null)
        {
            Write444(column, first, rows, count);
        }
        column = columns[445];
        if (column is not null)
        {
            Write445(column, first, rows, count);
        }
        column = columns[446];
        if (column is not null)
        {
            Write446(column, first, rows, count);
        }
        column = columns[447];
        if (column is not null)
        {
            Write447(column, first, rows, count);
        }
        column = columns[448];
        if (column is not null)
        {
            Write448(column, first, rows, count);
        }
        column = columns[449];
        if (column is not null)
        {
            Write449(column, first, rows, count);
        }
        // first and count are ints passed by value. Even if a writer reassigns its own parameters,
        // the next writer still receives the caller's original numbers.
        column = columns[450];
        if (column is not null)
        {
            Write450(column, first, rows, count);
        }
        column = columns[451];
        if (column is not null)
        {
            Write451(column, first, rows, count);
        }
        column = columns[452];
        if (column is not null)
        {
            Write452(column, first, rows, count);
        }
        column = columns[453];
        if (column is not null)
        {
            Write453(column, first, rows, count);
        }
        column = columns[454];
        if (column is not null)
        {
            Write454(column, first, rows, count);
        }
        column = columns[455];
        if (column is not null)
        {
            Write455(column, first, rows, count);
        }
        column = columns[456];
        if (column is not null)
        {
            Write456(column, first, rows, count);
        }
        column = columns[457];
        if (column is not null)
        {
            Write457(column, first, rows, count);
        }
        column = columns[458];
        if (column is not null)
        {
            Write458(column, first, rows, count);
        }
        column = columns[459];
        if (column is not null)
        {
            Write459(column, first, rows, count);
        }
        column = columns[460];
        if (column is not null)
        {
            Write460(column, first, rows, count);
        }
        column = columns[461];
        if (column is not null)
        {
            Write461(column, first, rows, count);
        }
        column = columns[462];
        if (column is not null)
        {
            Write462(column, first, rows, count);
        }
        column = columns[463];
        if (column is not null)
        {
            Write463(column, first, rows, count);
        }
        column = columns[464];
        if (column is not null)
        {
            Write464(column, first, rows, count);
        }
        column = columns[465];
        if (column is not null)
        {
            Write465(column, first, rows, count);
        }
        column = columns[466];
        if (column is not null)
        {
            Write466(column, first, rows, count);
        }
        column = columns[467];
        if (column is not null)
        {
            Write467(column, first, rows, count);
        }
        column = columns[468];
        if (column is not null)
        {
            Write468(column, first, rows, count);
        }
        column = columns[469];
        if (column is not null)
        {
            Write469(column, first, rows, count);
        }
        column = columns[470];
        if (column is not null)
        {
            Write470(column, first, rows, count);
        }
        column = columns[471];
        if (column is not null)
        {
            Write471(column, first, rows, count);
        }
        column = columns[472];
        if (column is not null)
        {
            Write472(column, first, rows, count);
        }
        column = columns[473];
        if (column is not null)
        {
            Write473(column, first, rows, count);
        }
        column = columns[474];
        if (column is not null)
        {
            Write474(column, first, rows, count);
        }
        column = columns[475];
        if (column is not null)
        {
            Write475(column, first, rows, count);
        }
        column = columns[476];
        if (column is not null)
        {
            Write476(column, first, rows, count);
        }
        column = columns[477];
        if (column is not null)
        {
            Write477(column, first, rows, count);
        }
        column = columns[478];
        if (column is not null)
        {
            Write478(column, first, rows, count);
        }
        column = columns[479];
        if (column is not null)
        {
            Write479(column, first, rows, count);
        }
        column = columns[480];
        if (column is not null)
        {
            Write480(column, first, rows, count);
        }
        column = columns[481];
        if (column is not null)
        {
            Write481(column, first, rows, count);
        }
        column = columns[482];
        if (column is not null)
        {
            Write482(column, first, rows, count);
        }
        column = columns[483];
        if (column is not null)
        {
            Write483(column, first, rows, count);
        }
        column = columns[484];
        if (column is not null)
        {
            Write484(column, first, rows, count);
        }
        column = columns[485];
        if (column is not null)
        {
            Write485(column, first, rows, count);
        }
        column = columns[486];
        if (column is not null)
        {
            Write486(column, first, rows, count);
        }
        column = columns[487];
        if (column is not null)
        {
            Write487(column, first, rows, count);
        }
        column = columns[488];
        if (column is not null)
        {
            Write488(column, first, rows, count);
        }
        column = columns[489];
        if (column is not null)
        {
            Write489(column, first, rows, count);
        }
        column = columns[490];
        if (column is not null)
        {
            Write490(column, first, rows, count);
        }
        column = columns[491];
        if (column is not null)
        {
            Write491(column, first, rows, count);
        }
        column = columns[492];
        if (column is not null)
        {
            Write492(column, first, rows, count);
        }
        column = columns[493];
        if (column is not null)
        {
            Write493(column, first, rows, count);
        }
        column = columns[494];
        if (column is not null)
        {
            Write494(column, first, rows, count);
        }
        column = columns[495];
        if (column is not null)
        {
            Write495(column, first, rows, count);
        }
        column = columns[496];
        if (column is not null)
        {
            Write496(column, first, rows, count);
        }
        column = columns[497];
        if (column is not null)
        {
            Write497(column, first, rows, count);
        }
        column = columns[498];
        if (column is not null)
        {
            Write498(column, first, rows, count);
        }
        column = columns[499];
        if (column is not null)
        {
            Write499(column, first, rows, count);
        }
        // With a full-length array whose 730 entries are all null, the call performs 730 reads and
        // tests, invokes no writer and returns with nothing appended.
        column = columns[500];
        if (column is not null)
        {
            Write500(column, first, rows, count);
        }
        column = columns[501];
        if (column is not null)
        {
            Write501(column, first, rows, count);
        }
        column = columns[502];
        if (column is not null)
        {
            Write502(column, first, rows, count);
        }
        column = columns[503];
        if (column is not null)
        {
            Write503(column, first, rows, count);
        }
        column = columns[504];
        if (column is not null)
        {
            Write504(column, first, rows, count);
        }
        column = columns[505];
        if (column is not null)
        {
            Write505(column, first, rows, count);
        }
        column = columns[506];
        if (column is not null)
        {
            Write506(column, first, rows, count);
        }
        column = columns[507];
        if (column is not null)
        {
            Write507(column, first, rows, count);
        }
        column = columns[508];
        if (column is not null)
        {
            Write508(column, first, rows, count);
        }
        column = columns[509];
        if (column is not null)
        {
            Write509(column, first, rows, count);
        }
        column = columns[510];
        if (column is not null)
        {
            Write510(column, first, rows, count);
        }
        column = columns[511];
        if (column is not null)
        {
            Write511(column, first, rows, count);
        }
        column = columns[512];
        if (column is not null)
        {
            Write512(column, first, rows, count);
        }
        column = columns[513];
        if (column is not null)
        {
            Write513(column, first, rows, count);
        }
        column = columns[514];
        if (column is not null)
        {
            Write514(column, first, rows, count);
        }
        column = columns[515];
        if (column is not null)
        {
            Write515(column, first, rows, count);
        }
        column = columns[516];
        if (column is not null)
        {
            Write516(column, first, rows, count);
        }
        column = columns[517];
        if (column is not null)
        {
            Write517(column, first, rows, count);
        }
        column = columns[518];
        if (column is not null)
        {
            Write518(column, first, rows, count);
        }
        column = columns[519];
        if (column is not null)
        {
            Write519(column, first, rows, count);
        }
        column = columns[520];
        if (column is not null)
        {
            Write520(column, first, rows, count);
        }
        column = columns[521];
        if (column is not null)
        {
            Write521(column, first, rows, count);
        }
        column = columns[522];
        if (column is not null)
        {
            Write522(column, first, rows, count);
        }
        column = columns[523];
        if (column is not null)
        {
            Write523(column, first, rows, count);
        }
        column = columns[524];
        if (column is not null)
        {
            Write524(column, first, rows, count);
        }
        column = columns[525];
        if (column is not null)
        {
            Write525(column, first, rows, count);
        }
        column = columns[526];
        if (column is not null)
        {
            Write526(column, first, rows, count);
        }
        column = columns[527];
        if (column is not null)
        {
            Write527(column, first, rows, count);
        }
        column = columns[528];
        if (column is not null)
        {
            Write528(column, first, rows, count);
        }
        column = columns[529];
        if (column is not null)
        {
            Write529(column, first, rows, count);
        }
        column = columns[530];
        if (column is not null)
        {
            Write530(column, first, rows, count);
        }
        column = columns[531];
        if (column is not null)
        {
            Write531(column, first, rows, count);
        }
        column = columns[532];
        if (column is not null)
        {
            Write532(column, first, rows, count);
        }
        column = columns[533];
        if (column is not null)
        {
            Write533(column, first, rows, count);
        }
        column = columns[534];
        if (column is not null)
        {
            Write534(column, first, rows, count);
        }
        column = columns[535];
        if (column is not null)
        {
            Write535(column, first, rows, count);
        }
        column = columns[536];
        if (column is not null)
        {
            Write536(column, first, rows, count);
        }
        column = columns[537];
        if (column is not null)
        {
            Write537(column, first, rows, count);
        }
        column = columns[538];
        if (column is not null)
        {
            Write538(column, first, rows, count);
        }
        column = columns[539];
        if (column is not null)
        {
            Write539(column, first, rows, count);
        }
        column = columns[540];
        if (column is not null)
        {
            Write540(column, first, rows, count);
        }
        column = columns[541];
        if (column is not null)
        {
            Write541(column, first, rows, count);
        }
        column = columns[542];
        if (column is not null)
        {
            Write542(column, first, rows, count);
        }
        column = columns[543];
        if (column is not null)
        {
            Write543(column, first, rows, count);
        }
        column = columns[544];
        if (column is not null)
        {
            Write544(column, first, rows, count);
        }
        column = columns[545];
        if (column is not null)
        {
            Write545(column, first, rows, count);
        }
        column = columns[546];
        if (column is not null)
        {
            Write546(column, first, rows, count);
        }
        column = columns[547];
        if (column is not null)
        {
            Write547(column, first, rows, count);
        }
        column = columns[548];
        if (column is not null)
        {
            Write548(column, first, rows, count);
        }
        column = columns[549];
        if (column is not null)
        {
            Write549(column, first, rows, count);
        }
        column = columns[550];
        if (column is not null)
        {
            Write550(column, first, rows, count);
        }
        column = columns[551];
        if (column is not null)
        {
            Write551(column, first, rows, count);
        }
        column = columns[552];
        if (column is not null)
        {
            Write552(column, first, rows, count);
        }
        column = columns[553];
        if (column is not null)
        {
            Write553(column, first, rows, count);
        }
        column = columns[554];
        if (column is not null)
        {
            Write554(column, first, rows, count);
        }
        column = columns[555];
        if (column is not null)
        {
            Write555(column, first, rows, count);
        }
        column = columns[556];
        if (column is not null)
        {
            Write556(column, first, rows, count);
        }
        column = columns[557];
        if (column is not null)
        {
            Write557(column, first, rows, count);
        }
        column = columns[558];
        if (column is not null)
        {
            Write558(column, first, rows, count);
        }
        column = columns[559];
        if (column is not null)
        {
            Write559(column, first, rows, count);
        }
        column = columns[560];
        if (column is not null)
        {
            Write560(column, first, rows, count);
        }
        column = columns[561];
        if (column is not null)
        {
            Write561(column, first, rows, count);
        }
        column = columns[562];
        if (column is not null)
        {
            Write562(column, first, rows, count);
        }
        column = columns[563];
        if (column is not null)
        {
            Write563(column, first, rows, count);
        }
        column = columns[564];
        if (column is not null)
        {
            Write564(column, first, rows, count);
        }
        column = columns[565];
        if (column is not null)
        {
            Write565(column, first, rows, count);
        }
        column = columns[566];
        if (column is not null)
        {
            Write566(column, first, rows, count);
        }
        column = columns[567];
        if (column is not null)
        {
            Write567(column, first, rows, count);
        }
        column = columns[568];
        if (column is not null)
        {
            Write568(column, first, rows, count);
        }
        column = columns[569];
        if (column is not null)
        {
            Write569(column, first, rows, count);
        }
        column = columns[570];
        if (column is not null)
        {
            Write570(column, first, rows, count);
        }
        column = columns[571];
        if (column is not null)
        {
            Write571(column, first, rows, count);
        }
        column = columns[572];
        if (column is not null)
        {
            Write572(column, first, rows, count);
        }
        column = columns[573];
        if (column is not null)
        {
            Write573(column, first, rows, count);
        }
        column = columns[574];
        if (column is not null)
        {
            Write574(column, first, rows, count);
        }
        column = columns[575];
        if (column is not null)
        {
            Write575(column, first, rows, count);
        }
        column = columns[576];
        if (column is not null)
        {
            Write576(column, first, rows, count);
        }
        column = columns[577];
        if (column is not null)
        {
            Write577(column, first, rows, count);
        }
        column = columns[578];
        if (column is not null)
        {
            Write578(column, first, rows, count);
        }
        column = columns[579];
        if (column is not null)
        {
            Write579(column, first, rows, count);
        }
        column = columns[580];
        if (column is not null)
        {
            Write580(column, first, rows, count);
        }
        column = columns[581];
        if (column is not null)
        {
            Write581(column, first, rows, count);
        }
        column = columns[582];
        if (column is not null)
        {
            Write582(column, first, rows, count);
        }
        column = columns[583];
        if (column is not null)
        {
            Write583(column, first, rows, count);
        }
        column = columns[584];
        if (column is not null)
        {
            Write584(column, first, rows, count);
        }
        column = columns[585];
        if (column is not null)
        {
            Write585(column, first, rows, count);
        }
        column = columns[586];
        if (column is not null)
        {
            Write586(column, first, rows, count);
        }
        column = columns[587];
        if (column is not null)
        {
            Write587(column, first, rows, count);
        }
        column = columns[588];
        if (column is not null)
        {
            Write588(column, first, rows, count);
        }
        column = columns[589];
        if (column is not null)
        {
            Write589(column, first, rows, count);
        }
        column = columns[590];
        if (column is not null)
        {
            Write590(column, first, rows, count);
        }
        column = columns[591];
        if (column is not null)
        {
            Write591(column, first, rows, count);
        }
        column = columns[592];
        if (column is not null)
        {
            Write592(column, first, rows, count);
        }
        column = columns[593];
        if (column is not null)
        {
            Write593(column, first, rows, count);
        }
        column = columns[594];
        if (column is not null)
        {
            Write594(column, first, rows, count);
        }
        column = columns[595];
        if (column is not null)
        {
            Write595(column, first, rows, count);
        }
        column = columns[596];
        if (column is not null)
        {
            Write596(column, first, rows, count);
        }
        column = columns[597];
        if (column is not null)
        {
            Write597(column, first, rows, count);
        }
        column = columns[598];
        if (column is not null)
        {
            Write598(column, first, rows, count);
        }
        column = columns[599];
        if (column is not null)
        {
            Write599(column, first, rows, count);
        }
        // Every slot hands its writer the column typed only as CareerColumn. AppendBatch does no
        // cast or type test beyond the null check, so which column object goes into which slot is
        // entirely the caller's choice.
        column = columns[600];
        if (column is not null)
        {
            Write600(column, first, rows, count);
        }
        column = columns[601];
        if (column is not null)
        {
            Write601(column, first, rows, count);
        }
        column = columns[602];
        if (column is not null)
        {
            Write602(column, first, rows, count);
        }
        column = columns[603];
        if (column is not null)
        {
            Write603(column, first, rows, count);
        }
        column = columns[604];
        if (column is not null)
        {
            Write604(column, first, rows, count);
        }
        column = columns[605];
        if (column is not null)
        {
            Write605(column, first, rows, count);
        }
        column = columns[606];
        if (column is not null)
        {
            Write606(column, first, rows, count);
        }
        column = columns[607];
        if (column is not null)
        {
            Write607(column, first, rows, count);
        }
        column = columns[608];
        if (column is not null)
        {
            Write608(column, first, rows, count);
        }
        column = columns[609];
        if (column is not null)
        {
            Write609(column, first, rows, count);
        }
        column = columns[610];
        if (column is not null)
        {
            Write610(column, first, rows, count);
        }
        column = columns[611];
        if (column is not null)
        {
            Write611(column, first, rows, count);
        }
        column = columns[612];
        if (column is not null)
        {
            Write612(column, first, rows, count);
        }
        column = columns[613];
        if (column is not null)
        {
            Write613(column, first, rows, count);
        }
        column = columns[614];
        if (column is not null)
        {
            Write614(column, first, rows, count);
        }
        column = columns[615];
        if (column is not null)
        {
            Write615(column, first, rows, count);
        }
        column = columns[616];
        if (column is not null)
        {
            Write616(column, first, rows, count);
        }
        column = columns[617];
        if (column is not null)
        {
            Write617(column, first, rows, count);
        }
        column = columns[618];
        if (column is not null)
        {
            Write618(column, first, rows, count);
        }
        column = columns[619];
        if (column is not null)
        {
            Write619(column, first, rows, count);
        }
        column = columns[620];
        if (column is not null)
        {
            Write620(column, first, rows, count);
        }
        column = columns[621];
        if (column is not null)
        {
            Write621(column, first, rows, count);
        }
        column = columns[622];
        if (column is not null)
        {
            Write622(column, first, rows, count);
        }
        column = columns[623];
        if (column is not null)
        {
            Write623(column, first, rows, count);
        }
        column = columns[624];
        if (column is not null)
        {
            Write624(column, first, rows, count);
        }
        column = columns[625];
        if (column is not null)
        {
            Write625(column, first, rows, count);
        }
        column = columns[626];
        if (column is not null)
        {
            Write626(column, first, rows, count);
        }
        column = columns[627];
        if (column is not null)
        {
            Write627(column, first, rows, count);
        }
        column = columns[628];
        if (column is not null)
        {
            Write628(column, first, rows, count);
        }
        column = columns[629];
        if (column is not null)
        {
            Write629(column, first, rows, count);
        }
        column = columns[630];
        if (column is not null)
        {
            Write630(column, first, rows, count);
        }
        column = columns[631];
        if (column is not null)
        {
            Write631(column, first, rows, count);
        }
        column = columns[632];
        if (column is not null)
        {
            Write632(column, first, rows, count);
        }
        column = columns[633];
        if (column is not null)
        {
            Write633(column, first, rows, count);
        }
        column = columns[634];
        if (column is not null)
        {
            Write634(column, first, rows, count);
        }
        column = columns[635];
        if (column is not null)
        {
            Write635(column, first, rows, count);
        }
        column = columns[636];
        if (column is not null)
        {
            Write636(column, first, rows, count);
        }
        column = columns[637];
        if (column is not null)
        {
            Write637(column, first, rows, count);
        }
        column = columns[638];
        if (column is not null)
        {
            Write638(column, first, rows, count);
        }
        column = columns[639];
        if (column is not null)
        {
            Write639(column, first, rows, count);
        }
        column = columns[640];
        if (column is not null)
        {
            Write640(column, first, rows, count);
        }
        column = columns[641];
        if (column is not null)
        {
            Write641(column, first, rows, count);
        }
        column = columns[642];
        if (column is not null)
        {
            Write642(column, first, rows, count);
        }
        column = columns[643];
        if (column is not null)
        {
            Write643(column, first, rows, count);
        }
        column = columns[644];
        if (column is not null)
        {
            Write644(column, first, rows, count);
        }
        column = columns[645];
        if (column is not null)
        {
            Write645(column, first, rows, count);
        }
        column = columns[646];
        if (column is not null)
        {
            Write646(column, first, rows, count);
        }
        column = columns[647];
        if (column is not null)
        {
            Write647(column, first, rows, count);
        }
        column = columns[648];
        if (column is not null)
        {
            Write648(column, first, rows, count);
        }
        column = columns[649];
        if (column is not null)
        {
            Write649(column, first, rows, count);
        }
        column = columns[650];
        if (column is not null)
        {
            Write650(column, first, rows, count);
        }
        column = columns[651];
        if (column is not null)
        {
            Write651(column, first, rows, count);
        }
        column = columns[652];
        if (column is not null)
        {
            Write652(column, first, rows, count);
        }
        column = columns[653];
        if (column is not null)
        {
            Write653(column, first, rows, count);
        }
        column = columns[654];
        if (column is not null)
        {
            Write654(column, first, rows, count);
        }
        column = columns[655];
        if (column is not null)
        {
            Write655(column, first, rows, count);
        }
        column = columns[656];
        if (column is not null)
        {
            Write656(column, first, rows, count);
        }
        column = columns[657];
        if (column is not null)
        {
            Write657(column, first, rows, count);
        }
        column = columns[658];
        if (column is not null)
        {
            Write658(column, first, rows, count);
        }
        column = columns[659];
        if (column is not null)
        {
            Write659(column, first, rows, count);
        }
        column = columns[660];
        if (column is not null)
        {
            Write660(column, first, rows, count);
        }
        column = columns[661];
        if (column is not null)
        {
            Write661(column, first, rows, count);
        }
        column = columns[662];
        if (column is not null)
        {
            Write662(column, first, rows, count);
        }
        column = columns[663];
        if (column is not null)
        {
            Write663(column, first, rows, count);
        }
        column = columns[664];
        if (column is not null)
        {
            Write664(column, first, rows, count);
        }
        column = columns[665];
        if (column is not null)
        {
            Write665(column, first, rows, count);
        }
        column = columns[666];
        if (column is not null)
        {
            Write666(column, first, rows, count);
        }
        column = columns[667];
        if (column is not null)
        {
            Write667(column, first, rows, count);
        }
        column = columns[668];
        if (column is not null)
        {
            Write668(column, first, rows, count);
        }
        column = columns[669];
        if (column is not null)
        {
            Write669(column, first, rows, count);
        }
        column = columns[670];
        if (column is not null)
        {
            Write670(column, first, rows, count);
        }
        column = columns[671];
        if (column is not null)
        {
            Write671(column, first, rows, count);
        }
        column = columns[672];
        if (column is not null)
        {
            Write672(column, first, rows, count);
        }
        column = columns[673];
        if (column is not null)
        {
            Write673(column, first, rows, count);
        }
        column = columns[674];
        if (column is not null)
        {
            Write674(column, first, rows, count);
        }
        column = columns[675];
        if (column is not null)
        {
            Write675(column, first, rows, count);
        }
        column = columns[676];
        if (column is not null)
        {
            Write676(column, first, rows, count);
        }
        column = columns[677];
        if (column is not null)
        {
            Write677(column, first, rows, count);
        }
        column = columns[678];
        if (column is not null)
        {
            Write678(column, first, rows, count);
        }
        column = columns[679];
        if (column is not null)
        {
            Write679(column, first, rows, count);
        }
        column = columns[680];
        if (column is not null)
        {
            Write680(column, first, rows, count);
        }
        column = columns[681];
        if (column is not null)
        {
            Write681(column, first, rows, count);
        }
        column = columns[682];
        if (column is not null)
        {
            Write682(column, first, rows, count);
        }
        column = columns[683];
        if (column is not null)
        {
            Write683(column, first, rows, count);
        }
        column = columns[684];
        if (column is not null)
        {
            Write684(column, first, rows, count);
        }
        column = columns[685];
        if (column is not null)
        {
            Write685(column, first, rows, count);
        }
        column = columns[686];
        if (column is not null)
        {
            Write686(column, first, rows, count);
        }
        column = columns[687];
        if (column is not null)
        {
            Write687(column, first, rows, count);
        }
        column = columns[688];
        if (column is not null)
        {
            Write688(column, first, rows, count);
        }
        column = columns[689];
        if (column is not null)
        {
            Write689(column, first, rows, count);
        }
        column = columns[690];
        if (column is not null)
        {
            Write690(column, first, rows, count);
        }
        column = columns[691];
        if (column is not null)
        {
            Write691(column, first, rows, count);
        }
        column = columns[692];
        if (column is not null)
        {
            Write692(column, first, rows, count);
        }
        column = columns[693];
        if (column is not null)
        {
            Write693(column, first, rows, count);
        }
        column = columns[694];
        if (column is not null)
        {
            Write694(column, first, rows, count);
        }
        column = columns[695];
        if (column is not null)
        {
            Write695(column, first, rows, count);
        }
        column = columns[696];
        if (column is not null)
        {
            Write696(column, first, rows, count);
        }
        column = columns[697];
        if (column is not null)
        {
            Write697(column, first, rows, count);
        }
        column = columns[698];
        if (column is not null)
        {
            Write698(column, first, rows, count);
        }
        column = columns[699];
        if (column is not null)
        {
            Write699(column, first, rows, count);
        }
        // Even a caller that wants only the column at slot 700 must pass an array of at least 730
        // entries. With 701 entries, the writer for slot 700 would run, and then the read of index
        // 701 would throw.
        column = columns[700];
        if (column is not null)
        {
            Write700(column, first, rows, count);
        }
        column = columns[701];
        if (column is not null)
        {
            Write701(column, first, rows, count);
        }
        column = columns[702];
        if (column is not null)
        {
            Write702(column, first, rows, count);
        }
        column = columns[703];
        if (column is not null)
        {
            Write703(column, first, rows, count);
        }
        column = columns[704];
        if (column is not null)
        {
            Write704(column, first, rows, count);
        }
        column = columns[705];
        if (column is not null)
        {
            Write705(column, first, rows, count);
        }
        column = columns[706];
        if (column is not null)
        {
            Write706(column, first, rows, count);
        }
        column = columns[707];
        if (column is not null)
        {
            Write707(column, first, rows, count);
        }
        column = columns[708];
        if (column is not null)
        {
            Write708(column, first, rows, count);
        }
        column = columns[709];
        if (column is not null)
        {
            Write709(column, first, rows, count);
        }
        column = columns[710];
        if (column is not null)
        {
            Write710(column, first, rows, count);
        }
        column = columns[711];
        if (column is not null)
        {
            Write711(column, first, rows, count);
        }
        column = columns[712];
        if (column is not null)
        {
            Write712(column, first, rows, count);
        }
        column = columns[713];
        if (column is not null)
        {
            Write713(column, first, rows, count);
        }
        column = columns[714];
        if (column is not null)
        {
            Write714(column, first, rows, count);
        }
        column = columns[715];
        if (column is not null)
        {
            Write715(column, first, rows, count);
        }
        column = columns[716];
        if (column is not null)
        {
            Write716(column, first, rows, count);
        }
        column = columns[717];
        if (column is not null)
        {
            Write717(column, first, rows, count);
        }
        column = columns[718];
        if (column is not null)
        {
            Write718(column, first, rows, count);
        }
        column = columns[719];
        if (column is not null)
        {
            Write719(column, first, rows, count);
        }
        column = columns[720];
        if (column is not null)
        {
            Write720(column, first, rows, count);
        }
        column = columns[721];
        if (column is not null)
        {
            Write721(column, first, rows, count);
        }
        column = columns[722];
        if (column is not null)
        {
            Write722(column, first, rows, count);
        }
        column = columns[723];
        if (column is not null)
        {
            Write723(column, first, rows, count);
        }
        column = columns[724];
        if (column is not null)
        {
            Write724(column, first, rows, count);
        }
        column = columns[725];
        if (column is not null)
        {
            Write725(column, first, rows, count);
        }
        column = columns[726];
        if (column is not null)
        {
            Write726(column, first, rows, count);
        }
        column = columns[727];
        if (column is not null)
        {
            Write727(column, first, rows, count);
        }
        column = columns[728];
        if (column is not null)
        {
            Write728(column, first, rows, count);
        }
        // Slot 729 is the last one read, making 730 slots in all, numbered 0 to 729. Adding a slot
        // 730 would take one more check here and callers supplying at least 731 entries.
        column = columns[729];
        if (column is not null)
        {
            // Once this final writer returns, or is skipped, AppendBatch returns. Any array
            // entries from index 730 upward are left untouched.
            Write729(column, first, rows, count);
        }
    }
}
