# make test: builds everything and runs the tests under Xvfb; make run: starts the host with the plug-in.
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

build:
	mkdir -p bin
	g++ -shared -fPIC -O2 -o bin/libFTary2dxf.so FTary2dxf/FTary2dxf.cpp
	dotnet build tests/tests.csproj

test: build
	xvfb-run -a mono $(XUNIT) bin/tests.dll -noshadow -parallel none

run: build
	mono bin/host.exe bin

.PHONY: build test run
