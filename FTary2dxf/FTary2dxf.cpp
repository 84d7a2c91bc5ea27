// FTary2dxf: the plug-in's native library. FTary2dxf writes the rail grids as an ASCII DXF
// drawing, FTdxf2ary reads such a drawing back into the grids. The grids are laid out as
// RailToDXF fills them, index tz*y*x + ty*x + tx; ptn holds one bit per Direction index
// (clockwise from north), typ 0 for flat rail or climbDir index + 1 at the foot of a slope.
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>

// From a cell's centre to the middle of its side (a corner for a diagonal), by Direction
// index. One drawing unit a cell; the drawing's Y is the world's -y, so north is up.
static const double DX[8] = { 0, .5, .5, .5, 0, -.5, -.5, -.5 };
static const double DY[8] = { .5, .5, 0, -.5, -.5, -.5, 0, .5 };

static void vertex(FILE* f, const char* layer, double x, double y, double e)
{
	fprintf(f, "0\nVERTEX\n8\n%s\n10\n%g\n20\n%g\n30\n%g\n", layer, x, y, e);
}

// A cell's rail is one polyline from its first direction's side through the centre to its
// second's; a third direction (a junction) adds one line from the centre to its side. A
// slope's foot goes on the layer SLOPE, drawn towards its climb direction.
extern "C" int FTary2dxf(unsigned char* ptn, unsigned char* typ, int nCount, int x, int y, int z, int nSeaLevel, char* sFileName)
{
	FILE* f = fopen(sFileName ? sFileName : "rail.dxf", "w");
	if(!f)
	{
		return 0;
	}
	fprintf(f, "0\nSECTION\n2\nENTITIES\n");
	for(int n = 0; n < x * y * z; n++)
	{
		int d[3], k = 0;
		for(int i = 0; i < 8 && k < 3; i++)
		{
			if(ptn[n] >> i & 1)
			{
				d[k++] = i;
			}
		}
		if(k < 2)
		{
			continue;
		}
		const char* layer = typ[n] ? "SLOPE" : "RAIL";
		if(typ[n] && d[0] == typ[n] - 1)
		{
			d[0] = d[1];
			d[1] = typ[n] - 1;
		}
		double cx = n % x + .5, cy = -(n / x % y + .5), e = n / (x * y) - nSeaLevel;
		fprintf(f, "0\nPOLYLINE\n8\n%s\n66\n1\n10\n0\n20\n0\n30\n%g\n", layer, e);
		vertex(f, layer, cx + DX[d[0]], cy + DY[d[0]], e);
		vertex(f, layer, cx, cy, e);
		vertex(f, layer, cx + DX[d[1]], cy + DY[d[1]], e);
		fprintf(f, "0\nSEQEND\n8\n%s\n", layer);
		if(k == 3)
		{
			fprintf(f, "0\nLINE\n8\n%s\n10\n%g\n20\n%g\n30\n%g\n11\n%g\n21\n%g\n31\n%g\n", layer, cx, cy, e, cx + DX[d[2]], cy + DY[d[2]], e);
		}
	}
	fprintf(f, "0\nENDSEC\n0\nEOF\n");
	return fclose(f) == 0;
}

// Sets the bits of one rail entity in its cell: a LINE starts at the centre, a polyline
// passes through it. Returns 0 when the cell falls outside x, y, z.
static int put(unsigned char* ptn, unsigned char* typ, int x, int y, int z, int nSeaLevel, double* px, double* py, int np, double e, bool slope)
{
	int c = np == 2 ? 0 : 1;
	int tx = (int)floor(px[c]), ty = (int)floor(-py[c]), tz = (int)lround(e) + nSeaLevel;
	if(tx < 0 || ty < 0 || tz < 0 || tx >= x || ty >= y || tz >= z)
	{
		return 0;
	}
	int n = (tz * y + ty) * x + tx, last = -1;
	for(int k = 0; k < np; k++)
	{
		for(int i = 0; i < 8 && k != c; i++)
		{
			if(fabs(px[k] - px[c] - DX[i]) < .25 && fabs(py[k] - py[c] - DY[i]) < .25)
			{
				ptn[n] |= 1 << i;
				last = i;
			}
		}
	}
	if(slope && last >= 0)
	{
		typ[n] = last + 1;
	}
	return 1;
}

// Reads rail.dxf in the current folder into the grids; z is the elevation plus nSeaLevel.
// Returns the number of rail entities read, 0 when the file is missing or holds none.
extern "C" int FTdxf2ary(unsigned char* ptn, unsigned char* typ, int x, int y, int z, int nSeaLevel)
{
	FILE* f = fopen("rail.dxf", "r");
	if(!f)
	{
		return 0;
	}
	char code[256], value[256], kind = 0;
	double px[3], py[3], e = 0;
	int np = 0, read = 0;
	bool slope = false;
	while(fgets(code, sizeof code, f) && fgets(value, sizeof value, f))
	{
		int c = atoi(code);
		if(c == 0 && !strncmp(value, "VERTEX", 6))
		{
			np += np < 3;
		}
		else if(c == 0)
		{
			if(kind && np >= 2)
			{
				read += put(ptn, typ, x, y, z, nSeaLevel, px, py, np, e, slope);
			}
			kind = !strncmp(value, "POLYLINE", 8) ? 'P' : !strncmp(value, "LINE", 4) ? 'L' : 0;
			np = kind == 'L' ? 2 : 0;
		}
		else if(c == 8)
		{
			slope = !strncmp(value, "SLOPE", 5);
		}
		else if(c == 30 && (kind == 'L' || np == 0))
		{
			e = atof(value);
		}
		else if(kind && (c == 10 || c == 11 || c == 20 || c == 21))
		{
			int i = kind == 'L' ? c % 10 : np - 1;
			if(i >= 0)
			{
				(c < 20 ? px : py)[i] = atof(value);
			}
		}
	}
	fclose(f);
	return read;
}
