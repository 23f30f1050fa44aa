# make build: the program, the tests and the stand-ins; make test: the tests under Xvfb;
# make run: the stand-in device and the program on it; make statmng: the StatMng window.
LINK ?= /tmp/briberen-com1
XVFB = xvfb-run -a -s "-screen 0 1280x1024x24"

build:
	xbuild /nologo /verbosity:quiet Briberen.sln
	gcc -shared -fPIC -Wall -O2 -o src/bin/libkernel32.so stubs/kernel32/kernel32.c -lpthread
	cp --remove-destination src/bin/libkernel32.so src/bin/Briberen.exe.config tests/bin/
	gcc -Wall -O2 -o stubs/dyna/dyna stubs/dyna/dyna.c

test: build
	$(XVFB) nunit-console -noshadow -nologo tests/bin/Briberen.Tests.dll

run: build
	(sleep 1; COM1=$(LINK) mono src/bin/Briberen.exe) & stubs/dyna/dyna $(LINK) 2>/tmp/briberen-dyna.log

statmng: build
	mono src/bin/Briberen.exe statmng

.PHONY: build test run statmng
